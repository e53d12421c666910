/*
 * Converts Aspose MAPI contacts into Microsoft Graph contacts and posts them to the target mailbox
 * held in Constants.graphClientTar, either into the default contacts collection or into a contact
 * folder found or created by display name. FindContactFolder pages through the folder list and, as
 * a side effect, stores each visited folder's parent id in Constants.parentContactFolder;
 * CreateContactFolder reads that value as the parent of the new folder, so a lookup is expected to
 * run before a creation. The three Graph-calling methods share one recovery pattern: on an
 * exception they log it, test the exception text for network or token markers, call RefreshOTar
 * and, if it returns true, retry the call once. Failures reach the caller as null or an empty
 * string, never as an exception. The partial class also declares the view controller's Interface
 * Builder outlets.
 */
using System;

using AppKit;
using Foundation;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Aspose.Email.Mapi;
using Microsoft.Graph;
using Microsoft.Graph.Models;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /*---------------------------------------------------------------------------------------------------------*/
        public async Task<Contact?> CreateSingleContact(MapiContact mapiContact, string folderID, bool isRoot)
        {
            // CreateSingleContact reads each MAPI field in its own try block, so a property that
            // throws leaves only that field at its default ("" or an empty list) and the rest of
            // the contact is still built. The Contact is assembled in one initializer and then
            // posted. The result is the contact Graph returns, or null on failure. e is only
            // assigned inside the catch blocks below.
            Exception e;
            // Holds at most three entries, in Email1, Email2, Email3 order; a slot is added only
            // when its MAPI object is not null, so a contact with only Email3 gets a one-item
            // list.
            List<EmailAddress> contactEmails = new List<EmailAddress>();
            if (mapiContact.ElectronicAddresses.Email1 != null)
            {
                EmailAddress email1 = new EmailAddress();
                try
                {
                    // The address is copied only when AddressType is non-empty. For example,
                    // Email1 with AddressType "" and a filled EmailAddress still yields an entry,
                    // but with Address "" and only the display name kept.
                    if (mapiContact.ElectronicAddresses.Email1.AddressType != null && mapiContact.ElectronicAddresses.Email1.AddressType.Length > 0)
                    {
                        email1.Address = mapiContact.ElectronicAddresses.Email1.EmailAddress;
                    }
                    else
                    {
                        email1.Address = "";
                    }
                }
                catch (Exception ex)
                {
                    // A throw while reading the address sets Address to "" instead of leaving it
                    // unset, so the entry is still added with a defined value.
                    string exs = String.Format("{0} exception caught", ex);
                    email1.Address = "";
                }
                try
                {
                    // Name is filled separately from Address, so a failure reading one does not
                    // affect the other.
                    if (mapiContact.ElectronicAddresses.Email1.DisplayName != null && mapiContact.ElectronicAddresses.Email1.DisplayName.Length > 0)
                    {
                        email1.Name = mapiContact.ElectronicAddresses.Email1.DisplayName;
                    }
                    else
                    {
                        email1.Name = "";
                    }
                }
                catch (Exception ex)
                {
                    string exs = String.Format("{0} exception caught", ex);
                    email1.Name = "";
                }
                // The entry is added even when both Address and Name ended up "", as long as
                // Email1 itself was not null.
                contactEmails.Add(email1);
            }
            // Same rules as Email1: Address needs a non-empty AddressType, and Name needs a
            // non-empty DisplayName.
            if (mapiContact.ElectronicAddresses.Email2 != null)
            {
                EmailAddress email2 = new EmailAddress();
                try
                {
                    if (mapiContact.ElectronicAddresses.Email2.AddressType != null && mapiContact.ElectronicAddresses.Email2.AddressType.Length > 0)
                    {
                        email2.Address = mapiContact.ElectronicAddresses.Email2.EmailAddress;
                    }
                    else
                    {
                        email2.Address = "";
                    }
                }
                catch (Exception ex)
                {
                    string exs = String.Format("{0} exception caught", ex);
                    email2.Address = "";
                }
                try
                {
                    if (mapiContact.ElectronicAddresses.Email2.DisplayName != null && mapiContact.ElectronicAddresses.Email2.DisplayName.Length > 0)
                    {
                        email2.Name = mapiContact.ElectronicAddresses.Email2.DisplayName;
                    }
                    else
                    {
                        email2.Name = "";
                    }
                }
                catch (Exception ex)
                {
                    string exs = String.Format("{0} exception caught", ex);
                    email2.Name = "";
                }
                contactEmails.Add(email2);
            }
            // Same rules as Email1 and Email2; this is the last slot, so no more than three
            // addresses reach Graph.
            if (mapiContact.ElectronicAddresses.Email3 != null)
            {
                EmailAddress email3 = new EmailAddress();
                try
                {
                    if (mapiContact.ElectronicAddresses.Email3.AddressType != null && mapiContact.ElectronicAddresses.Email3.AddressType.Length > 0)
                    {
                        email3.Address = mapiContact.ElectronicAddresses.Email3.EmailAddress;
                    }
                    else
                    {
                        email3.Address = "";
                    }
                }
                catch (Exception ex)
                {
                    string exs = String.Format("{0} exception caught", ex);
                    email3.Address = "";
                }
                try
                {
                    if (mapiContact.ElectronicAddresses.Email3.DisplayName != null && mapiContact.ElectronicAddresses.Email3.DisplayName.Length > 0)
                    {
                        email3.Name = mapiContact.ElectronicAddresses.Email3.DisplayName;
                    }
                    else
                    {
                        email3.Name = "";
                    }
                }
                catch (Exception ex)
                {
                    string exs = String.Format("{0} exception caught", ex);
                    email3.Name = "";
                }
                contactEmails.Add(email3);
            }
            // Name parts start as "" and are replaced only by non-null, non-empty source values,
            // so the Contact always gets "" rather than null for these fields.
            var conSur = "";
            var conMid = "";
            var conGiven = "";
            try
            {
                // GivenName, MiddleName and Surname are read in separate try blocks, so if
                // NameInfo throws on one, the others can still be copied.
                if (mapiContact.NameInfo.GivenName != null && mapiContact.NameInfo.GivenName.Length > 0)
                {
                    conGiven = mapiContact.NameInfo.GivenName;
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            try
            {
                if (mapiContact.NameInfo.MiddleName != null && mapiContact.NameInfo.MiddleName.Length > 0)
                {
                    conMid = mapiContact.NameInfo.MiddleName;
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            try
            {
                if (mapiContact.NameInfo.Surname != null && mapiContact.NameInfo.Surname.Length > 0)
                {
                    conSur = mapiContact.NameInfo.Surname;
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // Generation follows the same rule: a null, empty or throwing source leaves "".
            var conGen = "";
            try
            {
                if (mapiContact.NameInfo.Generation != null && mapiContact.NameInfo.Generation.Length > 0)
                {
                    conGen = mapiContact.NameInfo.Generation;
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // DisplayName is taken as stored on the MAPI contact and is not built from the name
            // parts above.
            var conDisplay = "";
            try
            {
                if (mapiContact.NameInfo.DisplayName != null && mapiContact.NameInfo.DisplayName.Length > 0)
                {
                    conDisplay = mapiContact.NameInfo.DisplayName;
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // FileUnder is copied to the Graph FileAs field further down.
            var conFile = "";
            try
            {
                if (mapiContact.NameInfo.FileUnder != null && mapiContact.NameInfo.FileUnder.Length > 0)
                {
                    conFile = mapiContact.NameInfo.FileUnder;
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            var conInit = "";
            try
            {
                if (mapiContact.NameInfo.Initials != null && mapiContact.NameInfo.Initials.Length > 0)
                {
                    conInit = mapiContact.NameInfo.Initials;
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            var conNick = "";
            try
            {
                if (mapiContact.NameInfo.Nickname != null && mapiContact.NameInfo.Nickname.Length > 0)
                {
                    conNick = mapiContact.NameInfo.Nickname;
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // Collects up to two numbers, HomeTelephoneNumber then Home2TelephoneNumber. Each has
            // its own try, so a throw on the first still lets the second be added; with only Home2
            // set, the list has one item.
            var conHomePhone = new List<String>();
            try
            {
                if (mapiContact.Telephones.HomeTelephoneNumber != null && mapiContact.Telephones.HomeTelephoneNumber.Length > 0)
                {
                    conHomePhone.Add(mapiContact.Telephones.HomeTelephoneNumber);
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            try
            {
                if (mapiContact.Telephones.Home2TelephoneNumber != null && mapiContact.Telephones.Home2TelephoneNumber.Length > 0)
                {
                    conHomePhone.Add(mapiContact.Telephones.Home2TelephoneNumber);
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // Business numbers follow the same two-slot rule: BusinessTelephoneNumber first, then
            // Business2TelephoneNumber.
            List<String> conBusinessPhone = new List<String>();
            try
            {
                if (mapiContact.Telephones.BusinessTelephoneNumber != null && mapiContact.Telephones.BusinessTelephoneNumber.Length > 0)
                {
                    conBusinessPhone.Add(mapiContact.Telephones.BusinessTelephoneNumber);
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            try
            {
                if (mapiContact.Telephones.Business2TelephoneNumber != null && mapiContact.Telephones.Business2TelephoneNumber.Length > 0)
                {
                    conBusinessPhone.Add(mapiContact.Telephones.Business2TelephoneNumber);
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // Only one mobile number exists on each side, so this is a single string that defaults
            // to "".
            var conMobilePhone = "";
            try
            {
                if (mapiContact.Telephones.MobileTelephoneNumber != null && mapiContact.Telephones.MobileTelephoneNumber.Length > 0)
                {
                    conMobilePhone = mapiContact.Telephones.MobileTelephoneNumber;
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // A PhysicalAddress object is always created and passed on, so BusinessAddress is
            // never null on the Contact, even when WorkAddress is null and nothing is copied.
            PhysicalAddress conBusinessAddress = new PhysicalAddress();
            if (mapiContact.PhysicalAddresses.WorkAddress != null)
            {
                // All five field copies share one try block. If City is copied and then reading
                // Country throws, Street and City stay set while CountryOrRegion, State and
                // PostalCode are skipped.
                try
                {
                    if (mapiContact.PhysicalAddresses.WorkAddress.Street != null && mapiContact.PhysicalAddresses.WorkAddress.Street.Length > 0)
                    {
                        conBusinessAddress.Street = mapiContact.PhysicalAddresses.WorkAddress.Street;
                    }
                    if (mapiContact.PhysicalAddresses.WorkAddress.City != null && mapiContact.PhysicalAddresses.WorkAddress.City.Length > 0)
                    {
                        conBusinessAddress.City = mapiContact.PhysicalAddresses.WorkAddress.City;
                    }
                    if (mapiContact.PhysicalAddresses.WorkAddress.Country != null && mapiContact.PhysicalAddresses.WorkAddress.Country.Length > 0)
                    {
                        // The MAPI Country value goes into the Graph CountryOrRegion field, and
                        // StateOrProvince goes into State.
                        conBusinessAddress.CountryOrRegion = mapiContact.PhysicalAddresses.WorkAddress.Country;
                    }
                    if (mapiContact.PhysicalAddresses.WorkAddress.StateOrProvince != null && mapiContact.PhysicalAddresses.WorkAddress.StateOrProvince.Length > 0)
                    {
                        conBusinessAddress.State = mapiContact.PhysicalAddresses.WorkAddress.StateOrProvince;
                    }
                    if (mapiContact.PhysicalAddresses.WorkAddress.PostalCode != null && mapiContact.PhysicalAddresses.WorkAddress.PostalCode.Length > 0)
                    {
                        conBusinessAddress.PostalCode = mapiContact.PhysicalAddresses.WorkAddress.PostalCode;
                    }
                }
                catch (Exception ex)
                {
                    string exs = String.Format("{0} exception caught", ex);
                }
            }
            // The home address follows the same pattern as the work address: the object is always
            // present, and a throw midway keeps the fields copied before it.
            PhysicalAddress conHomeAddress = new PhysicalAddress();
            if (mapiContact.PhysicalAddresses.HomeAddress != null)
            {
                try
                {
                    if (mapiContact.PhysicalAddresses.HomeAddress.Street != null && mapiContact.PhysicalAddresses.HomeAddress.Street.Length > 0)
                    {
                        conHomeAddress.Street = mapiContact.PhysicalAddresses.HomeAddress.Street;
                    }
                    if (mapiContact.PhysicalAddresses.HomeAddress.City != null && mapiContact.PhysicalAddresses.HomeAddress.City.Length > 0)
                    {
                        conHomeAddress.City = mapiContact.PhysicalAddresses.HomeAddress.City;
                    }
                    if (mapiContact.PhysicalAddresses.HomeAddress.Country != null && mapiContact.PhysicalAddresses.HomeAddress.Country.Length > 0)
                    {
                        conHomeAddress.CountryOrRegion = mapiContact.PhysicalAddresses.HomeAddress.Country;
                    }
                    if (mapiContact.PhysicalAddresses.HomeAddress.StateOrProvince != null && mapiContact.PhysicalAddresses.HomeAddress.StateOrProvince.Length > 0)
                    {
                        conHomeAddress.State = mapiContact.PhysicalAddresses.HomeAddress.StateOrProvince;
                    }
                    if (mapiContact.PhysicalAddresses.HomeAddress.PostalCode != null && mapiContact.PhysicalAddresses.HomeAddress.PostalCode.Length > 0)
                    {
                        conHomeAddress.PostalCode = mapiContact.PhysicalAddresses.HomeAddress.PostalCode;
                    }
                }
                catch (Exception ex)
                {
                    string exs = String.Format("{0} exception caught", ex);
                }
            }
            // The other address uses the same pattern and the same field mapping as the work and
            // home addresses.
            PhysicalAddress conOtherAddress = new PhysicalAddress();
            if (mapiContact.PhysicalAddresses.OtherAddress != null)
            {
                try
                {
                    if (mapiContact.PhysicalAddresses.OtherAddress.Street != null && mapiContact.PhysicalAddresses.OtherAddress.Street.Length > 0)
                    {
                        conOtherAddress.Street = mapiContact.PhysicalAddresses.OtherAddress.Street;
                    }
                    if (mapiContact.PhysicalAddresses.OtherAddress.City != null && mapiContact.PhysicalAddresses.OtherAddress.City.Length > 0)
                    {
                        conOtherAddress.City = mapiContact.PhysicalAddresses.OtherAddress.City;
                    }
                    if (mapiContact.PhysicalAddresses.OtherAddress.Country != null && mapiContact.PhysicalAddresses.OtherAddress.Country.Length > 0)
                    {
                        conOtherAddress.CountryOrRegion = mapiContact.PhysicalAddresses.OtherAddress.Country;
                    }
                    if (mapiContact.PhysicalAddresses.OtherAddress.StateOrProvince != null && mapiContact.PhysicalAddresses.OtherAddress.StateOrProvince.Length > 0)
                    {
                        conOtherAddress.State = mapiContact.PhysicalAddresses.OtherAddress.StateOrProvince;
                    }
                    if (mapiContact.PhysicalAddresses.OtherAddress.PostalCode != null && mapiContact.PhysicalAddresses.OtherAddress.PostalCode.Length > 0)
                    {
                        conOtherAddress.PostalCode = mapiContact.PhysicalAddresses.OtherAddress.PostalCode;
                    }
                }
                catch (Exception ex)
                {
                    string exs = String.Format("{0} exception caught", ex);
                }
            }
            // Unlike the name fields, the professional fields are assigned with no null or empty
            // check, so a null source replaces the "" default with null on the Contact.
            var conAssistant = "";
            try
            {
                conAssistant = mapiContact.ProfessionalInfo.Assistant;
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // Company name is also assigned directly, so a null source passes through as null.
            var conCompany = "";
            try
            {
                conCompany = mapiContact.ProfessionalInfo.CompanyName;
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // DepartmentName maps to the Graph Department field.
            var conDepartment = "";
            try
            {
                conDepartment = mapiContact.ProfessionalInfo.DepartmentName;
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // ManagerName maps to Manager; a throw keeps "".
            var conManager = "";
            try
            {
                conManager = mapiContact.ProfessionalInfo.ManagerName;
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // OfficeLocation is copied unchanged.
            var conOfficeLoc = "";
            try
            {
                conOfficeLoc = mapiContact.ProfessionalInfo.OfficeLocation;
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // Profession is copied unchanged, with no empty-value check.
            var conProfession = "";
            try
            {
                conProfession = mapiContact.ProfessionalInfo.Profession;
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // The Title field is copied the same way as the other professional fields.
            var conTitle = "";
            try
            {
                conTitle = mapiContact.ProfessionalInfo.Title;
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // Children are copied one by one into a new list. A null or empty MAPI array leaves
            // the list empty, and a throw midway keeps the names already added.
            var conChildren = new List<String>();
            try
            {
                if (mapiContact.PersonalInfo.Children != null && mapiContact.PersonalInfo.Children.Length > 0)
                {
                    foreach (var child in mapiContact.PersonalInfo.Children)
                    {
                        conChildren.Add(child);
                    }
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // The personal fields below are assigned directly, like the professional ones, so null
            // values pass through.
            var conSpouseName = "";
            try
            {
                conSpouseName = mapiContact.PersonalInfo.SpouseName;
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // BusinessHomePage is read from the MAPI personal info and sent as the Graph
            // BusinessHomePage.
            var conBusinessHomePage = "";
            try
            {
                conBusinessHomePage = mapiContact.PersonalInfo.BusinessHomePage;
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // One entry is added whatever the source value, so ImAddresses holds exactly one item,
            // possibly null or "", unless reading the property throws and the list stays empty.
            var conIM = new List<String>();
            try
            {
                conIM.Add(mapiContact.PersonalInfo.InstantMessagingAddress);
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // Notes become the Graph PersonalNotes field.
            var conNotes = "";
            try
            {
                conNotes = mapiContact.PersonalInfo.Notes;
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            var conCat = new List<String>();
            try
            {
                // Count() is the LINQ extension, so Categories is enumerated once to test for
                // content and again to copy. A null or empty collection leaves conCat empty.
                if (mapiContact.Categories != null && mapiContact.Categories.Count() > 0)
                {
                    foreach (var cat in mapiContact.Categories)
                    {
                        conCat.Add(cat);
                    }
                }
            }
            catch (Exception ex)
            {
                string exs = String.Format("{0} exception caught", ex);
            }
            // Every list field is assigned, even when empty, so the posted contact has empty
            // collections rather than missing ones for those properties.
            Contact contact = new Contact
            {
                EmailAddresses = contactEmails,
                Surname = conSur,
                MiddleName = conMid,
                GivenName = conGiven,
                Generation = conGen,
                DisplayName = conDisplay,
                FileAs = conFile,
                Initials = conInit,
                NickName= conNick,
                HomePhones = conHomePhone,
                BusinessPhones = conBusinessPhone,
                MobilePhone = conMobilePhone,
                BusinessAddress = conBusinessAddress,
                HomeAddress = conHomeAddress,
                OtherAddress = conOtherAddress,
                AssistantName = conAssistant,
                CompanyName = conCompany,
                Department = conDepartment,
                Manager = conManager,
                OfficeLocation = conOfficeLoc,
                Profession = conProfession,
                Title = conTitle,
                Children = conChildren,
                SpouseName = conSpouseName,
                BusinessHomePage = conBusinessHomePage,
                ImAddresses = conIM,
                PersonalNotes = conNotes,
                Categories = conCat,
            };
            // Stays null unless a post succeeds; it is also the value returned when the refresh
            // fails or the single retry throws.
            Contact? returnContact = null;
            // With isRoot true the contact goes to the mailbox's default contacts collection and
            // folderID is not used. Otherwise folderID picks the target folder.
            if (isRoot) {
                try
                {
                    returnContact = await Constants.graphClientTar.Me.Contacts.PostAsync(contact);
                }
                catch (Exception ex)
                {
                    // e keeps the caught exception; its formatted text below is the input to the
                    // retry decision.
                    e = ex;
                    var exs = String.Format("{0} exception caught", e);
                    // The tag DL.CSC.001 marks the first failed post. The root and folder branches
                    // use the same tag, and their refresh failure codes (0021 and 0022) tell them
                    // apart.
                    Log.WriteErrorLog(" " + exs + " in DL.CSC.001");
                    // Formatting an Exception with "{0}" uses Exception.ToString, which includes
                    // the type name, message, inner exceptions and stack trace. So a
                    // TaskCanceledException wrapped inside another exception still matches. An
                    // error whose text contains none of these markers is logged and the method
                    // returns null with no retry.
                    if (exs.IndexOf("Connection timed out", 0) != -1 ||
                        exs.IndexOf("The OData request is not supported.", 0) != -1 ||
                        exs.IndexOf("HttpRequestException", 0) != -1 ||
                        exs.IndexOf("TaskCanceledException", 0) != -1 ||
                        exs.IndexOf("does not have a factory registered to be parsed", 0) != -1 ||
                        exs.IndexOf("InvalidAuthenticationToken", 0) != -1 ||
                        exs.IndexOf("IDX14100", 0) != -1 ||
                        exs.IndexOf("JWT is not well formed", 0) != -1 ||
                        exs.IndexOf("the token is expired", 0) != -1)
                    {
                        // A false result from RefreshOTar ends the method at once with null, and
                        // the contact is not posted again.
                        if (RefreshOTar() == false)
                        {
                            Log.WriteErrorLog("Token Refresh failed 0021");
                            return null;
                        }
                        else
                        {
                            // Only one retry is made. If it throws, the error is logged and
                            // returnContact stays null, so the caller sees the same null as for
                            // any other failure.
                            try
                            {
                                returnContact = await Constants.graphClientTar.Me.Contacts.PostAsync(contact);
                            }
                            catch (Exception ex2)
                            {
                                Log.WriteErrorLog(" " + String.Format("{0} exception caught", ex2) + " in DL.CSC.002");
                            }
                        }
                    }
                }
            } else {
                try
                {
                    // folderID is placed in the request path as a contact folder id, such as the
                    // ids returned by FindContactFolder and CreateContactFolder.
                    returnContact = await Constants.graphClientTar.Me.ContactFolders[folderID].Contacts.PostAsync(contact);
                }
                catch (Exception ex)
                {
                    e = ex;
                    var exs = String.Format("{0} exception caught", e);
                    // The same log tag as the root branch is written here.
                    Log.WriteErrorLog(" " + exs + " in DL.CSC.001");
                    // The retry condition is identical to the root branch's, so both targets
                    // recover from the same set of errors.
                    if (exs.IndexOf("Connection timed out", 0) != -1 ||
                        exs.IndexOf("The OData request is not supported.", 0) != -1 ||
                        exs.IndexOf("HttpRequestException", 0) != -1 ||
                        exs.IndexOf("TaskCanceledException", 0) != -1 ||
                        exs.IndexOf("does not have a factory registered to be parsed", 0) != -1 ||
                        exs.IndexOf("InvalidAuthenticationToken", 0) != -1 ||
                        exs.IndexOf("IDX14100", 0) != -1 ||
                        exs.IndexOf("JWT is not well formed", 0) != -1 ||
                        exs.IndexOf("the token is expired", 0) != -1)
                    {
                        // The refresh failure is logged with its own code before null is returned.
                        if (RefreshOTar() == false)
                        {
                            Log.WriteErrorLog("Token Refresh failed 0022");
                            return null;
                        }
                        else
                        {
                            // This is a single retry into the same folderID. A failure here is
                            // logged and leaves returnContact null.
                            try
                            {
                                returnContact = await Constants.graphClientTar.Me.ContactFolders[folderID].Contacts.PostAsync(contact);
                            }
                            catch (Exception ex2)
                            {
                                Log.WriteErrorLog(" " + String.Format("{0} exception caught", ex2) + " in DL.CSC.002");
                            }
                        }
                    }
                }
            }
            // The value is the created contact as returned by Graph, or null if no post succeeded.
            return returnContact;
        }
        /*---------------------------------------------------------------------------------------------------------*/
        /*---------------------------------------------------------------------------------------------------------*/
        public async Task<string> FindContactFolder(string name)
        {
            // FindContactFolder returns the id of the first folder whose DisplayName equals name,
            // or "" when no folder matches or a request fails. While scanning, it also overwrites
            // Constants.parentContactFolder, which CreateContactFolder depends on.
            ContactFolderCollectionResponse? contactFolderCollectionResponse = null;
            try
            {
                // Only the first page of folders is fetched here; later pages are followed inside
                // the loop below.
                contactFolderCollectionResponse = await Constants.graphClientTar.Me.ContactFolders.GetAsync();
            }
            catch (Exception ex)
            {
                // A failure on this first request is logged as DL.FCF.001 before the retry
                // decision.
                var exs = String.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exs + " in DL.FCF.001");
                // The same substring test as in CreateSingleContact decides whether to call
                // RefreshOTar and retry. Any other error leaves the response null, so the loop
                // below is skipped and "" is returned.
                if (exs.IndexOf("Connection timed out", 0) != -1 ||
                    exs.IndexOf("The OData request is not supported.", 0) != -1 ||
                    exs.IndexOf("HttpRequestException", 0) != -1 ||
                    exs.IndexOf("TaskCanceledException", 0) != -1 ||
                    exs.IndexOf("does not have a factory registered to be parsed", 0) != -1 ||
                    exs.IndexOf("InvalidAuthenticationToken", 0) != -1 ||
                    exs.IndexOf("IDX14100", 0) != -1 ||
                    exs.IndexOf("JWT is not well formed", 0) != -1 ||
                    exs.IndexOf("the token is expired", 0) != -1)
                {
                    if (RefreshOTar() == false)
                    {
                        Log.WriteErrorLog("Token Refresh failed 0017");
                        // A failed refresh returns "", which callers cannot tell apart from a
                        // folder that does not exist.
                        return "";
                    }
                    else
                    {
                        try
                        {
                            contactFolderCollectionResponse = await Constants.graphClientTar.Me.ContactFolders.GetAsync();
                        }
                        catch (Exception ex2)
                        {
                            var exs2 = String.Format("{0} exception caught", ex2);
                            Log.WriteErrorLog(" " + exs2 + " in Dl.FCF.002");
                            // When the single retry throws, "" is returned and the folder scan is
                            // skipped.
                            return "";
                        }
                    }
                }
            }
            // Exceptions raised while paging, including those from fetching a next page, go to the
            // catch below with no refresh or retry.
            try
            {
                // Every page of the folder list is searched, following the next link, until a
                // match or the last page.
                while (contactFolderCollectionResponse != null)
                {
                    foreach (var item in contactFolderCollectionResponse.Value)
                    {
                        // This runs for every folder examined, before the name test. On a match it
                        // holds that folder's parent id. On a miss it holds the parent of the last
                        // folder on the last page. For example, with pages [A, B] and [C] and no
                        // match, it ends as C's parent.
                        Constants.parentContactFolder = item.ParentFolderId;
                        // String == is an ordinal, case-sensitive comparison, so "Contacts" does
                        // not match "contacts".
                        if (item.DisplayName == name)
                        {
                            return item.Id;
                        }
                    }
                    // When there is no next link, the whole list has been seen without a match, so
                    // "" is returned.
                    if (string.IsNullOrEmpty(contactFolderCollectionResponse.OdataNextLink))
                    {
                        return "";
                    }
                    // The next page is requested through the opaque next-link URL, and the loop
                    // repeats with the new response.
                    contactFolderCollectionResponse = await Constants.graphClientTar.Me.ContactFolders.WithUrl(contactFolderCollectionResponse.OdataNextLink).GetAsync();
                }
            }
            catch (Exception ex)
            {
                var exs = String.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exs + " in DL.FCF.003");
            }
            // Reached after a paging exception has been logged, or when the first request failed
            // with a non-retryable error.
            return "";
        }
        /*---------------------------------------------------------------------------------------------------------*/
        /*---------------------------------------------------------------------------------------------------------*/
        public async Task<string> CreateContactFolder(string name)
        {
            // CreateContactFolder creates a folder named name under Constants.parentContactFolder
            // and returns its id, or "" on failure. The parent comes from the last
            // FindContactFolder scan, so running that lookup first makes the new folder a sibling
            // of the folders it examined.
            var requestBody = new ContactFolder
            {
                ParentFolderId = Constants.parentContactFolder,
                DisplayName = name,
            };
            ContactFolder? result = null;
            try
            {
                // On success the method returns here with the id Graph assigned to the new folder.
                result = await Constants.graphClientTar.Me.ContactFolders.PostAsync(requestBody);
                return result.Id;
            }
            catch (Exception ex)
            {
                var exs = String.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exs + " in DL.CCF.001");
                // The same network and token markers as the other methods decide whether a refresh
                // and single retry are attempted.
                if (exs.IndexOf("Connection timed out", 0) != -1 ||
                    exs.IndexOf("The OData request is not supported.", 0) != -1 ||
                    exs.IndexOf("HttpRequestException", 0) != -1 ||
                    exs.IndexOf("TaskCanceledException", 0) != -1 ||
                    exs.IndexOf("does not have a factory registered to be parsed", 0) != -1 ||
                    exs.IndexOf("InvalidAuthenticationToken", 0) != -1 ||
                    exs.IndexOf("IDX14100", 0) != -1 ||
                    exs.IndexOf("JWT is not well formed", 0) != -1 ||
                    exs.IndexOf("the token is expired", 0) != -1)
                {
                    if (RefreshOTar() == false)
                    {
                        Log.WriteErrorLog("Token Refresh failed 0019");
                        // A failed refresh returns "", the same value as any other failure.
                        return "";
                    }
                    else
                    {
                        try
                        {
                            result = await Constants.graphClientTar.Me.ContactFolders.PostAsync(requestBody);
                            // The retry result is checked for null before its Id is read; a null
                            // result falls through to the final return of "".
                            if (result != null) {
                                return result.Id;
                            }
                        }
                        catch (Exception ex2)
                        {
                            var exs2 = String.Format("{0} exception caught", ex2);
                            // This log line carries the Dl.FCF.002 tag also used by
                            // FindContactFolder's retry failure, so the preceding DL.CCF.001 entry
                            // is what identifies this method.
                            Log.WriteErrorLog(" " + exs2 + " in Dl.FCF.002");
                        }
                    }
                }
            }
            // Returned after a non-retryable error, a failed retry or a null retry result.
            return "";
        }
        /*---------------------------------------------------------------------------------------------------------*/
        [Outlet] NSButton ActLic { get; set; }
        /// <summary>
        /// These [Outlet] properties are connected to controls from the view's interface file when
        /// it loads, so they are not set before the view is loaded.
        /// </summary>
        [Outlet] NSButton BackButton { get; set; }
        [Outlet] NSButton CheckPST1 { get; set; }
        [Outlet] NSButton CheckPst2 { get; set; }
        /// <summary>
        /// CheckPST3 is a pop-up button, not a check box like CheckPST1 and CheckPst2, so it is
        /// read through its selected item instead of a state.
        /// </summary>
        [Outlet] NSPopUpButton CheckPST3 { get; set; }
        [Outlet] NSComboBox ComboExportType { get; set; }
        [Outlet] NSComboBox ComboNameCon { get; set; }
        [Outlet] NSTextField DestPathField { get; set; }
        [Outlet] NSProgressIndicator FirstProgressBar { get; set; }
        [Outlet] NSButton NextButton { get; set; }
        /// <summary>
        /// PopupCellExportType is the cell of a pop-up button, typed separately from the
        /// PopupExportType control itself.
        /// </summary>
        [Outlet] NSPopUpButtonCell PopupCellExportType { get; set; }
        [Outlet] NSPopUpButton PopupExportType { get; set; }
        [Outlet] NSPopUpButton PopupNameCon { get; set; }
        [Outlet] NSTextField ProdNameLabelText1 { get; set; }
        [Outlet] NSTextField ProdNameLabelText2 { get; set; }
        [Outlet] NSButton StopButton { get; set; }
        [Outlet] NSTabViewItem Tab1 { get; set; }
        [Outlet] NSButton Tab1AddFiles { get; set; }
        [Outlet] NSButton Tab1AddFolder { get; set; }
        [Outlet] NSProgressIndicator Tab1BusyCursor { get; set; }
        [Outlet] NSTextField Tab1Email1Label { get; set; }
        [Outlet] NSTextField Tab1Email1Label2 { get; set; }
        [Outlet] NSButton Tab1Email1RadioButton { get; set; }
        [Outlet] NSButton Tab1Email2FileButton { get; set; }
        /// <summary>
        /// Tab1Email2FolderButton is typed as a button cell, while Tab1Email2FolderButtonU is a
        /// full NSButton.
        /// </summary>
        [Outlet] NSButtonCell Tab1Email2FolderButton { get; set; }
        [Outlet] NSButton Tab1Email2FolderButtonU { get; set; }
        [Outlet] NSTextField Tab1Email2Label { get; set; }
        [Outlet] NSTextField Tab1Email2Label2 { get; set; }
        [Outlet] NSTextField Tab1Email2Label3 { get; set; }
        [Outlet] NSButton Tab1Email2Radio { get; set; }
        [Outlet] NSButton Tab1Email2RadioButton { get; set; }
        [Outlet] NSTextField Tab1Email2TextBox { get; set; }
        [Outlet] NSButton Tab1Remove { get; set; }
        [Outlet] NSButton Tab1RemoveAll { get; set; }
        [Outlet] NSTableView Tab1Table { get; set; }
        [Outlet] NSTableColumn Tab1TableColumn1 { get; set; }
        [Outlet] NSButton Tab1UserSelectionRadio1 { get; set; }
        [Outlet] NSButton Tab1UserSelectionRadio2 { get; set; }
        [Outlet] NSButton Tab1UserSelectionRadio2Link { get; set; }
        [Outlet] NSTabViewItem Tab2 { get; set; }
        [Outlet] NSButton Tab2AddFiles { get; set; }
        [Outlet] NSButton Tab2AddFolder { get; set; }
        /// <summary>
        /// Tab2 has two outline-view outlets, Tab2OutlineView and Tab2Table, and one table-view
        /// outlet, Tab2TableU.
        /// </summary>
        [Outlet] NSOutlineView Tab2OutlineView { get; set; }
        [Outlet] NSButton Tab2Remove { get; set; }
        [Outlet] NSButton Tab2RemoveAll { get; set; }
        [Outlet] NSButton Tab2StopButton { get; set; }
        /// <summary>
        /// Despite its name, Tab2Table is an NSOutlineView, so it takes outline-view data sources
        /// and delegates, not NSTableView ones.
        /// </summary>
        [Outlet] NSOutlineView Tab2Table { get; set; }
        [Outlet] NSTableColumn Tab2TableColumn1 { get; set; }
        /// <summary>
        /// Tab2TableU is the plain NSTableView for the second tab, unlike Tab2Table above.
        /// </summary>
        [Outlet] NSTableView Tab2TableU { get; set; }
        [Outlet] NSTextField Tab2TitleTextLabel { get; set; }
        [Outlet] NSProgressIndicator Tab2WaitCursor { get; set; }
    }
}
