// Replacement for Aspose.Email's MapiContact, written from the app's calls. FromVCard is a small
// vCard 2.1/3.0/4.0 reader (N, FN, NICKNAME, BDAY, ANNIVERSARY, GENDER, ORG, TITLE, ROLE, TEL,
// EMAIL, ADR, URL, NOTE, CATEGORIES, IMPP); a missing END:VCARD
// is no matter. TEL: FAX+WORK/HOME are the faxes, CELL the mobile, WORK/HOME the business/home
// numbers (a second one goes to Business2/Home2), others the other number. EMAIL lines fill
// Email1..3 in order (type "SMTP", display name FN). ADR: WORK, HOME, else other; a value without
// ";" is the formatted address, else the parts (formatted from them if none is given). Save writes
// an Outlook contact .msg with MsgKit; MapiMessage.Load reads one back with MsgReader (FromMsg).
// Gender is not written to the .msg, and FileUnder is written but not read back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using MsgKit.Enums;

namespace Aspose.Email.Mapi
{
    /// <summary>
    /// Contact fields live in property-set objects, filled by FromVCard or FromMsg and written by
    /// Save. FromVCard unfolds continuation lines, splits each line into an upper-cased property
    /// name without its group prefix, its parameters joined with commas, and the value cut at
    /// unescaped semicolons, and hands them to Read, which ignores empty values; then it fills in a
    /// missing display name from the name parts, missing formatted addresses, and the Subject. Save
    /// copies the sets onto an MsgKit contact, adding some fields as raw properties only when
    /// non-empty. FromMsg prefers an address rebuilt from its parts. DateTime.MinValue marks a
    /// missing date both ways.
    /// </summary>
    public class MapiContactNamePropertySet
    {
        public string DisplayName { get; set; }
        public string DisplayNamePrefix { get; set; }
        public string GivenName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string Generation { get; set; }
        public string Initials { get; set; }
        public string Nickname { get; set; }
        public string FileUnder { get; set; }
    }

    public class MapiContactProfessionalPropertySet
    {
        public string Title { get; set; }
        public string CompanyName { get; set; }
        public string DepartmentName { get; set; }
        public string OfficeLocation { get; set; }
        public string ManagerName { get; set; }
        public string Assistant { get; set; }
        public string Profession { get; set; }
    }

    public class MapiContactPersonalInfoPropertySet
    {
        public string BusinessHomePage { get; set; }
        public string PersonalHomePage { get; set; }
        public string Notes { get; set; }
        public string SpouseName { get; set; }
        public string[] Children { get; set; }
        public string InstantMessagingAddress { get; set; }
        public string Gender { get; set; }
    }

    public class MapiContactPhysicalAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string StateOrProvince { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }

        /// <summary>The formatted address (lines joined with CRLF).</summary>
        public string Address { get; set; }
    }

    public class MapiContactPhysicalAddressPropertySet
    {
        public MapiContactPhysicalAddress WorkAddress { get; set; } = new MapiContactPhysicalAddress();
        public MapiContactPhysicalAddress HomeAddress { get; set; } = new MapiContactPhysicalAddress();
        public MapiContactPhysicalAddress OtherAddress { get; set; } = new MapiContactPhysicalAddress();
    }

    public class MapiContactTelephonePropertySet
    {
        public string BusinessTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
    }

    public class MapiContactElectronicAddress
    {
        public string EmailAddress { get; set; }
        public string DisplayName { get; set; }
        public string AddressType { get; set; }
        public string FaxNumber { get; set; }
    }

    /// <summary>Email1..3, BusinessFax and HomeFax are null when the contact has none.</summary>
    public class MapiContactElectronicAddressPropertySet
    {
        public MapiContactElectronicAddress Email1 { get; set; }
        public MapiContactElectronicAddress Email2 { get; set; }
        public MapiContactElectronicAddress Email3 { get; set; }
        public MapiContactElectronicAddress BusinessFax { get; set; }
        public MapiContactElectronicAddress HomeFax { get; set; }
    }

    /// <summary>DateTime.MinValue when not known.</summary>
    public class MapiContactEventPropertySet
    {
        public DateTime Birthday { get; set; }
        public DateTime WeddingAnniversary { get; set; }
    }

    public class MapiContact : IMapiMessageItem
    {
        public string Subject { get; set; }
        public MapiContactNamePropertySet NameInfo { get; set; } = new MapiContactNamePropertySet();
        public MapiContactProfessionalPropertySet ProfessionalInfo { get; set; } = new MapiContactProfessionalPropertySet();
        public MapiContactPersonalInfoPropertySet PersonalInfo { get; set; } = new MapiContactPersonalInfoPropertySet();
        public MapiContactPhysicalAddressPropertySet PhysicalAddresses { get; set; } = new MapiContactPhysicalAddressPropertySet();
        public MapiContactTelephonePropertySet Telephones { get; set; } = new MapiContactTelephonePropertySet();
        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; set; } = new MapiContactElectronicAddressPropertySet();
        public MapiContactEventPropertySet Events { get; set; } = new MapiContactEventPropertySet();
        public string[] Categories { get; set; } = new string[0];

        public static MapiContact FromVCard(string path, Encoding encoding)
        {
            MapiContact c = new MapiContact();
            string text = Regex.Replace(File.ReadAllText(path, encoding), "\r?\n[ \t]", "");
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                int colon = line.IndexOf(':');
                if (colon <= 0)
                {
                    continue;
                }
                string[] head = line.Substring(0, colon).Split(';');
                string name = head[0].Substring(head[0].LastIndexOf('.') + 1).ToUpperInvariant();
                string types = string.Join(",", head.Skip(1)).ToUpperInvariant();
                string[] parts = Regex.Split(line.Substring(colon + 1), @"(?<!\\);").Select(Unescape).ToArray();
                string value = string.Join(";", parts).Trim();
                c.Read(name, types, parts, value);
            }
            MapiContactNamePropertySet n = c.NameInfo;
            if (string.IsNullOrEmpty(n.DisplayName))
            {
                n.DisplayName = Join(" ", n.GivenName, n.MiddleName, n.Surname);
            }
            foreach (MapiContactElectronicAddress e in new[] { c.ElectronicAddresses.Email1, c.ElectronicAddresses.Email2, c.ElectronicAddresses.Email3 })
            {
                if (e != null)
                {
                    e.DisplayName = n.DisplayName;
                }
            }
            foreach (MapiContactPhysicalAddress a in new[] { c.PhysicalAddresses.WorkAddress, c.PhysicalAddresses.HomeAddress, c.PhysicalAddresses.OtherAddress })
            {
                if (string.IsNullOrEmpty(a.Address))
                {
                    a.Address = Join("\r\n", a.Street, Join(" ", a.City, a.StateOrProvince, a.PostalCode), a.Country);
                }
            }
            c.Subject = n.DisplayName;
            return c;
        }

        private void Read(string name, string types, string[] parts, string value)
        {
            if (value.Length == 0)
            {
                return;
            }
            switch (name)
            {
                case "N":
                    NameInfo.Surname = Part(parts, 0);
                    NameInfo.GivenName = Part(parts, 1);
                    NameInfo.MiddleName = Part(parts, 2);
                    NameInfo.DisplayNamePrefix = Part(parts, 3);
                    NameInfo.Generation = Part(parts, 4);
                    break;
                case "FN":
                    NameInfo.DisplayName = value;
                    break;
                case "NICKNAME":
                    NameInfo.Nickname = value;
                    break;
                case "BDAY":
                    Events.Birthday = Date(value);
                    break;
                case "ANNIVERSARY":
                case "X-ANNIVERSARY":
                    Events.WeddingAnniversary = Date(value);
                    break;
                case "GENDER":
                    PersonalInfo.Gender = value;
                    break;
                case "ORG":
                    ProfessionalInfo.CompanyName = Part(parts, 0);
                    ProfessionalInfo.DepartmentName = Part(parts, 1);
                    break;
                case "TITLE":
                    ProfessionalInfo.Title = value;
                    break;
                case "ROLE":
                    ProfessionalInfo.Profession = value;
                    break;
                case "NOTE":
                    PersonalInfo.Notes = value;
                    break;
                case "CATEGORIES":
                    Categories = Categories.Concat(value.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0)).ToArray();
                    break;
                case "IMPP":
                    PersonalInfo.InstantMessagingAddress = value;
                    break;
                case "URL":
                    if (types.Contains("WORK"))
                    {
                        PersonalInfo.BusinessHomePage = value;
                    }
                    else
                    {
                        PersonalInfo.PersonalHomePage = value;
                    }
                    break;
                case "EMAIL":
                    MapiContactElectronicAddress mail = new MapiContactElectronicAddress { EmailAddress = value, AddressType = "SMTP" };
                    MapiContactElectronicAddressPropertySet ea = ElectronicAddresses;
                    if (ea.Email1 == null)
                    {
                        ea.Email1 = mail;
                    }
                    else if (ea.Email2 == null)
                    {
                        ea.Email2 = mail;
                    }
                    else if (ea.Email3 == null)
                    {
                        ea.Email3 = mail;
                    }
                    break;
                case "TEL":
                    MapiContactTelephonePropertySet t = Telephones;
                    if (types.Contains("FAX"))
                    {
                        MapiContactElectronicAddress fax = new MapiContactElectronicAddress { FaxNumber = value };
                        if (types.Contains("HOME"))
                        {
                            ElectronicAddresses.HomeFax = fax;
                        }
                        else
                        {
                            ElectronicAddresses.BusinessFax = fax;
                        }
                    }
                    else if (types.Contains("CELL"))
                    {
                        t.MobileTelephoneNumber = value;
                    }
                    else if (types.Contains("WORK"))
                    {
                        if (t.BusinessTelephoneNumber == null)
                        {
                            t.BusinessTelephoneNumber = value;
                        }
                        else
                        {
                            t.Business2TelephoneNumber = value;
                        }
                    }
                    else if (types.Contains("HOME"))
                    {
                        if (t.HomeTelephoneNumber == null)
                        {
                            t.HomeTelephoneNumber = value;
                        }
                        else
                        {
                            t.Home2TelephoneNumber = value;
                        }
                    }
                    else
                    {
                        t.OtherTelephoneNumber = value;
                    }
                    break;
                case "ADR":
                    MapiContactPhysicalAddress a = types.Contains("WORK") ? PhysicalAddresses.WorkAddress : types.Contains("HOME") ? PhysicalAddresses.HomeAddress : PhysicalAddresses.OtherAddress;
                    if (parts.Length == 1)
                    {
                        a.Address = value;
                    }
                    else
                    {
                        a.Street = Join(" ", Part(parts, 1), Part(parts, 2));
                        a.City = Part(parts, 3);
                        a.StateOrProvince = Part(parts, 4);
                        a.PostalCode = Part(parts, 5);
                        a.Country = Part(parts, 6);
                    }
                    break;
            }
        }

        /// <summary>Writes an Outlook contact (.msg) with MsgKit.</summary>
        public void Save(string path, ContactSaveFormat format)
        {
            MapiContactElectronicAddressPropertySet ea = ElectronicAddresses;
            using (MsgKit.Contact m = new MsgKit.Contact(new MsgKit.Sender(ea.Email1?.EmailAddress ?? "", NameInfo.DisplayName ?? ""), Subject ?? ""))
            {
                m.GivenName = NameInfo.GivenName;
                m.MiddleName = NameInfo.MiddleName;
                m.SurName = NameInfo.Surname;
                m.Generation = NameInfo.Generation;
                m.Initials = NameInfo.Initials;
                m.NickName = NameInfo.Nickname;
                m.FileUnder = NameInfo.FileUnder;
                m.Title = ProfessionalInfo.Title;
                m.DepartmentName = ProfessionalInfo.DepartmentName;
                m.OfficeLocation = ProfessionalInfo.OfficeLocation;
                m.ManagerName = ProfessionalInfo.ManagerName;
                m.Profession = ProfessionalInfo.Profession;
                m.Assistant = new MsgKit.ContactAssistant { Name = ProfessionalInfo.Assistant };
                m.SpouseName = PersonalInfo.SpouseName;
                m.ChildrensNames = PersonalInfo.Children?.ToList();
                m.InstantMessagingAddress = PersonalInfo.InstantMessagingAddress;
                m.PersonalHomePage = PersonalInfo.PersonalHomePage;
                m.BodyText = PersonalInfo.Notes;
                m.MobileTelephoneNumber = Telephones.MobileTelephoneNumber;
                m.BirthDay = Events.Birthday == DateTime.MinValue ? (DateTime?)null : Events.Birthday;
                m.WeddingAnniversary = Events.WeddingAnniversary == DateTime.MinValue ? (DateTime?)null : Events.WeddingAnniversary;
                m.Email1 = MsgAddress(ea.Email1);
                m.Email2 = MsgAddress(ea.Email2);
                m.Email3 = MsgAddress(ea.Email3);
                MapiContactPhysicalAddress w = PhysicalAddresses.WorkAddress, h = PhysicalAddresses.HomeAddress, o = PhysicalAddresses.OtherAddress;
                m.Business = new MsgKit.ContactBusiness { HomePage = PersonalInfo.BusinessHomePage, FaxNumber = ea.BusinessFax?.FaxNumber, TelephoneNumber = Telephones.BusinessTelephoneNumber, Street = w.Street, City = w.City, State = w.StateOrProvince, PostalCode = w.PostalCode, Country = w.Country, Address = w.Address };
                m.Home = new MsgKit.ContactHome { FaxNumber = ea.HomeFax?.FaxNumber, TelephoneNumber = Telephones.HomeTelephoneNumber, TelephoneNumber2 = Telephones.Home2TelephoneNumber, Street = h.Street, City = h.City, State = h.StateOrProvince, PostalCode = h.PostalCode, Country = h.Country, Address = h.Address };
                m.Other = new MsgKit.ContactOther { TelephoneNumber = Telephones.OtherTelephoneNumber, Street = o.Street, City = o.City, State = o.StateOrProvince, PostalCode = o.PostalCode, Country = o.Country, Address = o.Address };
                AddText(m, MsgKit.PropertyTags.PR_COMPANY_NAME_W, ProfessionalInfo.CompanyName);
                AddText(m, MsgKit.PropertyTags.PR_BUSINESS2_TELEPHONE_NUMBER_W, Telephones.Business2TelephoneNumber);
                AddText(m, MsgKit.PropertyTags.PR_DISPLAY_NAME_W, NameInfo.DisplayName);
                AddText(m, UnicodeTag(0x3A45), NameInfo.DisplayNamePrefix);
                AddText(m, UnicodeTag(0x3A5C), h.StateOrProvince);
                if (Categories.Length > 0)
                {
                    m.AddProperty(MsgKit.NamedPropertyTags.PidLidCategories, Categories);
                }
                m.Save(path);
            }
        }

        /// <summary>Reads the contact fields of a .msg opened by MsgReader.</summary>
        internal static MapiContact FromMsg(MsgReader.Outlook.Storage.Message msg)
        {
            MsgReader.Outlook.Storage.Contact k = msg.Contact;
            MapiContact c = new MapiContact { Subject = msg.Subject };
            c.NameInfo = new MapiContactNamePropertySet { DisplayName = k.DisplayName, DisplayNamePrefix = k.Prefix, GivenName = k.GivenName, MiddleName = k.MiddleName, Surname = k.SurName, Generation = k.Generation, Initials = k.Initials, Nickname = msg.GetMapiProperty("3A4F") as string, FileUnder = msg.GetMapiProperty("8005") as string };
            c.ProfessionalInfo = new MapiContactProfessionalPropertySet { Title = k.Function, CompanyName = k.Company, DepartmentName = k.Department, OfficeLocation = msg.GetMapiProperty("3A19") as string, ManagerName = msg.GetMapiProperty("3A4E") as string, Assistant = k.AssistantName, Profession = k.Profession };
            c.PersonalInfo = new MapiContactPersonalInfoPropertySet { BusinessHomePage = k.BusinessHomePage, PersonalHomePage = msg.GetMapiProperty("3A50") as string, Notes = msg.BodyText?.TrimEnd('\r', '\n'), SpouseName = k.SpouseName, Children = Children(msg.GetMapiProperty("3A58")), InstantMessagingAddress = k.InstantMessagingAddress };
            c.PhysicalAddresses.WorkAddress = new MapiContactPhysicalAddress { Street = k.BusinessAddressStreet, City = k.BusinessAddressCity, StateOrProvince = k.BusinessAddressState, PostalCode = k.BusinessAddressPostalCode, Country = k.BusinessAddressCountry, Address = k.WorkAddress };
            c.PhysicalAddresses.HomeAddress = new MapiContactPhysicalAddress { Street = k.HomeAddressStreet, City = k.HomeAddressCity, StateOrProvince = k.HomeAddressState, PostalCode = k.HomeAddressPostalCode, Country = k.HomeAddressCountry, Address = k.HomeAddress };
            c.PhysicalAddresses.OtherAddress = new MapiContactPhysicalAddress { Street = k.OtherAddressStreet, City = k.OtherAddressCity, StateOrProvince = k.OtherAddressState, PostalCode = k.OtherAddressPostalCode, Country = k.OtherAddressCountry, Address = k.OtherAddress };
            c.Telephones = new MapiContactTelephonePropertySet { BusinessTelephoneNumber = k.BusinessTelephoneNumber, Business2TelephoneNumber = k.BusinessTelephoneNumber2, HomeTelephoneNumber = k.HomeTelephoneNumber, Home2TelephoneNumber = k.HomeTelephoneNumber2, MobileTelephoneNumber = k.CellularTelephoneNumber, OtherTelephoneNumber = k.OtherTelephoneNumber };
            foreach (MapiContactPhysicalAddress a in new[] { c.PhysicalAddresses.WorkAddress, c.PhysicalAddresses.HomeAddress, c.PhysicalAddresses.OtherAddress })
            {
                string parts = Join("\r\n", a.Street, Join(" ", a.City, a.StateOrProvince, a.PostalCode), a.Country);
                a.Address = parts.Length > 0 ? parts : a.Address;
            }
            MapiContactElectronicAddressPropertySet ea = c.ElectronicAddresses;
            ea.Email1 = Email(k.Email1EmailAddress, k.Email1DisplayName);
            ea.Email2 = Email(k.Email2EmailAddress, k.Email2DisplayName);
            ea.Email3 = Email(k.Email3EmailAddress, k.Email3DisplayName);
            ea.BusinessFax = string.IsNullOrEmpty(k.BusinessFaxNumber) ? null : new MapiContactElectronicAddress { FaxNumber = k.BusinessFaxNumber };
            ea.HomeFax = string.IsNullOrEmpty(k.HomeFaxNumber) ? null : new MapiContactElectronicAddress { FaxNumber = k.HomeFaxNumber };
            c.Events.Birthday = k.Birthday?.DateTime ?? DateTime.MinValue;
            c.Events.WeddingAnniversary = k.WeddingAnniversary?.DateTime ?? DateTime.MinValue;
            c.Categories = (msg.GetMapiProperty("9000") as IEnumerable<string>)?.ToArray() ?? new string[0];
            return c;
        }

        /// <summary>MsgKit writes the children's names as one string joined with ", "; a list is taken as it is.</summary>
        private static string[] Children(object value)
        {
            if (value is string joined)
            {
                return joined.Split(", ", StringSplitOptions.RemoveEmptyEntries);
            }
            return (value as IEnumerable<string>)?.ToArray();
        }

        private static MapiContactElectronicAddress Email(string address, string name)
        {
            return string.IsNullOrEmpty(address) ? null : new MapiContactElectronicAddress { EmailAddress = address, DisplayName = name, AddressType = "SMTP" };
        }

        private static MsgKit.Address MsgAddress(MapiContactElectronicAddress e)
        {
            return e == null || string.IsNullOrEmpty(e.EmailAddress) ? null : new MsgKit.Address(e.EmailAddress, e.DisplayName ?? "");
        }

        /// <summary>A Unicode string property tag that MsgKit 3.0.5 does not name (its constructor is not public).</summary>
        private static MsgKit.PropertyTags.PropertyTag UnicodeTag(ushort id)
        {
            return (MsgKit.PropertyTags.PropertyTag)Activator.CreateInstance(typeof(MsgKit.PropertyTags.PropertyTag), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { id, PropertyType.PT_UNICODE }, null);
        }

        private static void AddText(MsgKit.Contact m, MsgKit.PropertyTags.PropertyTag tag, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                m.AddProperty(tag, value, PropertyFlags.PROPATTR_READABLE | PropertyFlags.PROPATTR_WRITABLE);
            }
        }

        private static string Part(string[] parts, int i)
        {
            return i < parts.Length && parts[i].Trim().Length > 0 ? parts[i].Trim() : null;
        }

        private static string Join(string separator, params string[] values)
        {
            return string.Join(separator, values.Where(v => !string.IsNullOrWhiteSpace(v)).Select(v => v.Trim()));
        }

        private static string Unescape(string s)
        {
            return Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "n" || m.Groups[1].Value == "N" ? "\n" : m.Groups[1].Value);
        }

        private static DateTime Date(string s)
        {
            string[] formats = { "yyyyMMdd", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ssZ", "yyyyMMddTHHmmssZ" };
            if (DateTime.TryParseExact(s, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d)
                || DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)
                || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
            {
                return d;
            }
            return DateTime.MinValue;
        }
    }
}
