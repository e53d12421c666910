/*
 * Converts one parsed Aspose mail message into a Microsoft Graph message in a chosen mail folder,
 * and also handles the long-file status labels and an IMAP save-failure alert.
 * CreateMessageMSGraphInDraft maps the body, recipients, sender, date and file attachments into a
 * single Message. It posts that message with the shared Constants.graphClientTar client. Only when
 * that post returns a message does it post each linked resource to it as a further attachment.
 * When a Graph call fails with exception text that matches a connection or token error, the code
 * calls RefreshOTar and retries once. IMAPAppendAlert rebuilds imapClient from the IMAP connection
 * fields and reports the user's choice through IMAPAppendAlertReturnFlag and SkipFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using AppKit;
using Aspose.Email;
using LinkedResource = Aspose.Email.LinkedResource;
using Aspose.Email.Clients.Imap;
using Microsoft.Graph.Models;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Builds a Graph message from the parsed mail, creates it in the target folder, then
        /// uploads the inline images to it as separate attachments. Returns the created message, or
        /// null if creation failed or a token refresh failed. Each step has its own try block, so a
        /// failure in one part is logged and the message is still built from the defaults of that
        /// part. The isRead argument sets IsRead.
        /// </summary>
        public async Task<Message> CreateMessageMSGraphInDraft(MailMessage mailMessage, bool isRead, string folderID)
        {
            // The outer try turns anything thrown outside the step-level blocks into a logged
            // error and a null result. The timestamp line below, for example, reads
            // mailMessage.Date without a guard of its own.
            try
            {
                // These defaults stay in effect when the body type is none of the three handled
                // kinds, or when reading it throws. In that case an empty string is sent with the
                // HTML content type.
                string bodyContent = string.Empty;
                BodyType bodyType = BodyType.Html;
                try
                {
                    if (mailMessage.BodyType == Aspose.Email.Mapi.BodyContentType.PlainText)
                    {
                        bodyContent = mailMessage.Body;
                        bodyType = BodyType.Text;
                    }
                    else if (mailMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                    {
                        bodyContent = mailMessage.HtmlBody;
                        bodyType = BodyType.Html;
                    }
                    else if (mailMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Rtf)
                    {
                        // RTF bodies are not passed on as RTF: the plain Body property is sent,
                        // and Graph is told the content is text.
                        bodyContent = mailMessage.Body;
                        bodyType = BodyType.Text;
                    }
                }
                catch (Exception ex)
                {
                    // Formatting the exception with "{0}" calls its ToString, so the log line
                    // carries the type name, the message and the stack trace, not just the
                    // message.
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.001");
                }
                

                // Each recipient list starts empty. A throw partway through a loop keeps the
                // entries added before it, so the message can go out with a partial list. Address
                // and DisplayName are copied one to one into Graph's EmailAddress.
                List<Recipient> toRecipients = new List<Recipient>();
                try
                {
                    foreach (MailAddress m in mailMessage.To)
                    {
                        toRecipients.Add(new Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = m.Address,
                                Name = m.DisplayName
                            }

                        });
                    }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.002");
                }
                

                // Same mapping as the To list, applied to the CC collection, with its own log code
                // so failures can be told apart.
                List<Recipient> ccRecipients = new List<Recipient>();
                try
                {
                    foreach (MailAddress m in mailMessage.CC)
                    {
                        ccRecipients.Add(new Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = m.Address,
                                Name = m.DisplayName
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.003");
                }
                

                List<Recipient> bccRecipients = new List<Recipient>();
                try
                {
                    foreach (MailAddress m in mailMessage.Bcc)
                    {
                        bccRecipients.Add(new Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = m.Address,
                                Name = m.DisplayName
                            }

                        });
                    }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.004");
                }

                // ReplyToList feeds Graph's ReplyTo property. It is built even when empty, and an
                // empty list is sent as such rather than left unset.
                List<Recipient> replyToRecipients = new List<Recipient>();
                try
                {
                    foreach (MailAddress m in mailMessage.ReplyToList)
                    {
                        replyToRecipients.Add(new Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = m.Address,
                                Name = m.DisplayName
                            }

                        });
                    }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.005");
                }
               

                // The date parts are padded to two digits so the timestamp has a fixed
                // year-MM-ddTHH:mm:ss shape with no offset or zone. Month 3 becomes "03", and hour
                // 14 stays "14". The month, day, hour and minute blocks fall back to "00" when
                // reading the part throws.
                string mon; string day; string hour; string minute; string sec;

                mon = string.Empty;
                try
                {
                    mon = mailMessage.Date.Month.ToString();
                    if (mon.Length == 1) { mon = "0" + mon; }
                    if (mon.Length == 0) { mon = "00" + mon; }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.006");
                    mon = "00";
                }
                

                day = string.Empty;
                try
                {
                    day = mailMessage.Date.Day.ToString();
                    if (day.Length == 1) { day = "0" + day; }
                    if (day.Length == 0) { day = "00" + day; }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.007");
                    day = "00";
                }
               

                hour = string.Empty;
                try
                {
                    hour = mailMessage.Date.Hour.ToString();
                    if (hour.Length == 1) { hour = "0" + hour; }
                    if (hour.Length == 0) { hour = "00" + hour; }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.008");
                    hour = "00";
                }

                minute = string.Empty;
                try
                {
                    minute = mailMessage.Date.Minute.ToString();
                    if (minute.Length == 1) { minute = "0" + minute; }
                    if (minute.Length == 0) { minute = "00" + minute; }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.009");
                    minute = "00";
                }
               

                sec = string.Empty;
                try
                {
                    sec = mailMessage.Date.Second.ToString();
                    if (sec.Length == 1) { sec = "0" + sec; }
                    if (sec.Length == 0) { sec = "00" + sec; }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.010");
                }
               

                // The year is not padded and is read outside any inner try. If Date throws here,
                // control jumps to the outer catch and the method returns null. Example: month 3,
                // day 7, hour 9, minute 5 and second 30 give "<year>-03-07T09:05:30".
                string timestamp = mailMessage.Date.Year.ToString() + "-" + mon + "-" + day + "T" + hour + ":" + minute + ":" + sec;

                // hasAttachments comes from the raw count, before conversion. If conversion fails
                // partway, the flag can still be true while fewer attachments are sent.
                bool hasAttachments = false;
                int attachmentCount = 0;
                try
                {
                    attachmentCount = mailMessage.Attachments.Count;
                    if (attachmentCount > 0)
                    {
                        hasAttachments = true;
                    }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.01101");
                }
               
                // File attachments are embedded in the create request itself. Linked resources are
                // handled differently: they are posted one at a time, only after the message
                // exists.
                List<Microsoft.Graph.Models.Attachment> attachments = new List<Microsoft.Graph.Models.Attachment>();
                try
                {
                    if (attachmentCount > 0)
                    {
                        foreach (Aspose.Email.Attachment attachment in mailMessage.Attachments)
                        {
                            // The source stream is rewound because CopyTo reads from the current
                            // position, and the stream may already have been read. Without this
                            // the copied bytes could be empty or truncated.
                            Stream attachmentStream = attachment.ContentStream;
                            attachmentStream.Position = 0;
                            Byte[] byteArray = null;
                            // The name falls back in order from Name to the disposition file name,
                            // then the content-type name, then "Default". Each step is taken only
                            // when the previous value is null or empty.
                            string attName = attachment.Name;
                            if (string.IsNullOrEmpty(attName))
                                attName = attachment.ContentDisposition.FileName;
                            if (string.IsNullOrEmpty(attName))
                                attName = attachment.ContentType.Name;
                            if (string.IsNullOrEmpty(attName))
                                attName = "Default";

                            // Any media type containing "message" gets an ".eml" suffix unless the
                            // name already ends with one. "Forward" becomes "Forward.eml", "x.eml"
                            // stays unchanged, and "ab" (shorter than 4) becomes "ab.eml". The
                            // check is case-sensitive, so "A.EML" becomes "A.EML.eml".
                            if ((attachment.ContentType.MediaType.IndexOf("message") != -1) && (attName.Length < 4 || attName.IndexOf(".eml", attName.Length - 4) == -1))
                            {
                                attName = attName + ".eml";
                            }

                            using (var memoryStream = new MemoryStream())
                            {
                                attachmentStream.CopyTo(memoryStream);
                                byteArray = memoryStream.ToArray();
                            }
                            // ContentId and the inline flag are passed through unchanged. Size is
                            // the source stream length cast from long to int.
                            attachments.Add(
                                new Microsoft.Graph.Models.FileAttachment
                                {
                                    Name = attName,
                                    ContentId = attachment.ContentId,
                                    ContentBytes = byteArray,
                                    ContentType = attachment.ContentType.MediaType,
                                    OdataType = "#microsoft.graph.fileAttachment",
                                    IsInline = attachment.ContentDisposition.Inline,
                                    Size = (int)attachment.ContentStream.Length
                                }
                            );
                        }
                    }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.011");
                }
                

                // lnkFlag gates the second phase, which runs after the message is created. It is
                // set when the message itself or any alternate view has at least one linked
                // resource. It is computed now because the message has to exist before attachments
                // can be posted to it.
                bool lnkFlag = false;
                try
                {
                    if (mailMessage.LinkedResources.Count > 0) { lnkFlag = true; }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.012");
                }

                try
                {
                    // Setting the flag never clears it, so one view with resources is enough,
                    // whatever the other views hold.
                    if (mailMessage.AlternateViews.Count > 0)
                    {
                        foreach (Aspose.Email.AlternateView altView in mailMessage.AlternateViews)
                        {
                            if (altView.LinkedResources.Count > 0) { lnkFlag = true; }
                        }
                    }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.013");
                }

                try
                {
                    // Only the exact prefixes "Re: " and "Fw: " are removed, each at most once and
                    // in that order. "Re: Fw: x" becomes "x", but "Fw: Re: x" becomes "Re: x".
                    // This edits mailMessage.Subject in place, so the caller's object changes too.
                    // A null subject throws here and skips the line below.
                    if (mailMessage.Subject.IndexOf("Re: ", 0) == 0)
                        mailMessage.Subject = mailMessage.Subject.Remove(0, 4);
                    if (mailMessage.Subject.IndexOf("Fw: ", 0) == 0)
                        mailMessage.Subject = mailMessage.Subject.Remove(0, 4);

                    // Sets the flag again from the converted list, covering the case where the
                    // count read above failed.
                    if (attachments.Count > 0) { hasAttachments = true; }
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.014");
                }
              

                // If From is null, the access throws and is logged. Both values then stay empty
                // strings, and the Sender and From fields go out with empty addresses.
                string senderEmailAdd = string.Empty;
                string senderDisplayName = String.Empty;
                try
                {
                    senderEmailAdd = mailMessage.From.Address;
                    senderDisplayName = mailMessage.From.DisplayName;
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.01401");
                }


                Message requestBody = null;
                try
                {
                    // Sender carries only the address, while From also carries the display name.
                    // Any exception while building this object leaves requestBody null, and no
                    // post is made.
                    requestBody = new Message
                    {

                        Subject = mailMessage.Subject,
                        Body = new ItemBody
                        {
                            ContentType = bodyType,
                            Content = bodyContent,
                        },
                        IsRead = isRead,
                        ToRecipients = toRecipients,
                        CcRecipients = ccRecipients,
                        BccRecipients = bccRecipients,
                        ReplyTo = replyToRecipients,
                        Sender = new Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = senderEmailAdd,
                            }
                        },
                        From = new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress()
                            {
                                Address = senderEmailAdd,
                                Name = senderDisplayName,
                            }
                        },
                        HasAttachments = hasAttachments,
                        Attachments = attachments,

                        SingleValueExtendedProperties = new List<SingleValueLegacyExtendedProperty>()
						{

							new SingleValueLegacyExtendedProperty
							{
							   // Both extended properties receive the same timestamp string built
							   // above, with no time zone information attached.
							   Id = "SystemTime 0x0039",
							   Value = timestamp,
							},

                            new SingleValueLegacyExtendedProperty
							{
							   Id = "SystemTime 0x0E06",
							   Value = timestamp,
							}

						}

                    };
                }
                catch (Exception ex)
                {
                    var exMessage = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.015");
                }
                

                // mess stays null in several cases: building the request failed, the post failed
                // with unmatched text, refresh succeeded but the retry failed. Any of these skips
                // the linked-resource phase, and the method returns null.
                Microsoft.Graph.Models.Message mess = null;
                if (requestBody != null)
                {
                    try
                    {
                        // Constants.graphClientTar is shared static state. It is read again for
                        // the retry, so the retry uses whatever client is held there after
                        // RefreshOTar runs.
                        mess = await Constants.graphClientTar.Me.MailFolders[folderID].Messages.PostAsync(requestBody);
                    }
                    catch (Exception ex)
                    {
                        string exMessage = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + exMessage + " in DL.CMMSG.016");
                        // The error is recognised by searching the formatted text, not by
                        // exception type. Type names such as HttpRequestException and
                        // TaskCanceledException match because ToString includes them, for inner
                        // exceptions too. Any failure whose text matches none of these fragments
                        // is logged only and is not retried.
                        if (((exMessage.IndexOf("Connection timed out", 0) != -1) || (exMessage.IndexOf("The OData request is not supported.", 0) != -1) ||
                                (exMessage.IndexOf("HttpRequestException", 0) != -1)
                            )
                            ||
                        ((exMessage.IndexOf("TaskCanceledException", 0) != -1)
                            || (exMessage.IndexOf("does not have a factory registered to be parsed", 0) != -1)
                            || (exMessage.IndexOf("InvalidAuthenticationToken", 0) != -1) ||
                                (exMessage.IndexOf("IDX14100", 0) != -1) || (exMessage.IndexOf("JWT is not well formed", 0) != -1)
                                || (exMessage.IndexOf("the token is expired", 0) != -1))
                            )
                        {
                            // A false result from RefreshOTar ends the method with null. Otherwise
                            // one more post is made, and if it also fails that is logged and mess
                            // stays null.
                            if (RefreshOTar() == false)
                            {
                                Log.WriteErrorLog("Token Refresh failed 0015");
                                return null;
                            }
                            else
                            {
                                try
                                {
                                    mess = await Constants.graphClientTar.Me.MailFolders[folderID].Messages.PostAsync(requestBody);
                                }
                                catch (Exception ex1)
                                {
                                    var exMessage1 = string.Format("{0} exception caught", ex1);
                                    Log.WriteErrorLog(" " + exMessage1 + " in DL.CMMSG.017");
                                }
                            }
                        }
                    }

                }

                // Linked resources can only be attached once the created message has an Id.
                if (mess != null)
                {

                    if (lnkFlag)
                    {
                        // A single request object is reused. Each resource overwrites it, and
                        // every upload is awaited before the next resource is built.
                        FileAttachment requestBodyLink = null;
                        try
                        {
                            if (mailMessage.LinkedResources.Count > 0)
                            {
                                foreach (LinkedResource linkedRes in mailMessage.LinkedResources)
                                {
                                    Stream attachmentStream = linkedRes.ContentStream;
                                    attachmentStream.Position = 0;
                                    Byte[] byteArray = null;
                                    // A copy failure here is logged and leaves byteArray null. The
                                    // upload is still attempted, with null content bytes.
                                    try
                                    {
                                        using (var memoryStream = new MemoryStream())
                                        {
                                            attachmentStream.CopyTo(memoryStream);
                                            byteArray = memoryStream.ToArray();
                                        }
                                    }
                                    catch (Exception exCopy)
                                    {
                                        string exCopyMess = string.Format("{0} exception caught", exCopy);
                                        Log.WriteErrorLog("ListFolders failed - " + exCopyMess);
                                    }
                                    // Unlike file attachments, this name chain starts at the
                                    // disposition file name, and no ".eml" suffix is added.
                                    string attName = linkedRes.ContentDisposition.FileName;
                                    if (string.IsNullOrEmpty(attName))
                                        attName = linkedRes.ContentType.Name;
                                    if (string.IsNullOrEmpty(attName))
                                        attName = "Default";

                                    requestBodyLink = new Microsoft.Graph.Models.FileAttachment
                                    {
                                        Name = attName,
                                        ContentId = linkedRes.ContentId,
                                        ContentBytes = byteArray,
                                        ContentType = linkedRes.ContentType.MediaType,
                                        OdataType = "#microsoft.graph.fileAttachment",
                                        IsInline = linkedRes.ContentDisposition.Inline,
                                        Size = (int)linkedRes.ContentStream.Length
                                    };

                                    // Two extra keys, both set to the media type, are sent
                                    // alongside the typed attachment properties in the same
                                    // request.
                                    requestBodyLink.AdditionalData = new Dictionary<string, object>
                                    {
                {"@odata.mediaContentType", linkedRes.ContentType.MediaType},
                {"value", linkedRes.ContentType.MediaType}
            };

                                    try
                                    {
                                        // Each resource is posted to the message just created,
                                        // addressed through the folder and the returned mess.Id.
                                        await Constants.graphClientTar.Me.MailFolders[folderID].Messages[mess.Id].Attachments.PostAsync(requestBodyLink);
                                    }
                                    catch (Exception ex)
                                    {
                                        string exMessage = string.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + exMessage + " in DL.CMMSG.0165");
                                        if (((exMessage.IndexOf("Connection timed out", 0) != -1) || (exMessage.IndexOf("The OData request is not supported.", 0) != -1) ||
                                                (exMessage.IndexOf("HttpRequestException", 0) != -1)
                                            )
                                            ||
                                        ((exMessage.IndexOf("TaskCanceledException", 0) != -1)
                                            || (exMessage.IndexOf("does not have a factory registered to be parsed", 0) != -1)
                                            || (exMessage.IndexOf("InvalidAuthenticationToken", 0) != -1) ||
                                                (exMessage.IndexOf("IDX14100", 0) != -1) || (exMessage.IndexOf("JWT is not well formed", 0) != -1)
                                                || (exMessage.IndexOf("the token is expired", 0) != -1))
                                            )
                                        {
                                            // A failed refresh here returns null even though the
                                            // message already exists in the folder. A caller sees
                                            // the same result as a failed creation.
                                            if (RefreshOTar() == false)
                                            {
                                                Log.WriteErrorLog("Token Refresh failed 001551");
                                                return null;
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    await Constants.graphClientTar.Me.MailFolders[folderID].Messages[mess.Id].Attachments.PostAsync(requestBodyLink);
                                                }
                                                catch (Exception ex1)
                                                {
                                                    var exMessage1 = string.Format("{0} exception caught", ex1);
                                                    Log.WriteErrorLog(" " + exMessage1 + " in DL.CMMSG.0175");
                                                }
                                            }
                                        }
                                    }


                                }
                            }

                        }
                        catch (Exception exMain)
                        {
                            // A throw that escapes the loop stops the remaining top-level
                            // resources. The alternate-view pass below still runs because it has
                            // its own try.
                            string exMess = string.Format("{0} exception caught", exMain);
                            Log.WriteErrorLog("ListFolders failed - " + exMess);
                        }


                        try
                        {
                            // Every linked resource of every alternate view is uploaded, in
                            // addition to any top-level resources already posted above.
                            if (mailMessage.AlternateViews.Count > 0)
                            {
                                foreach (AlternateView altView in mailMessage.AlternateViews)
                                {
                                    if (altView.LinkedResources.Count > 0)
                                    {
                                        foreach (LinkedResource linkedRes in altView.LinkedResources)
                                        {
                                            // There is no inner try around this copy. A stream
                                            // error jumps to the outer catch and abandons the rest
                                            // of the resources in all views.
                                            Byte[] byteArray = null;
                                            Stream attachmentStream = linkedRes.ContentStream;
                                            attachmentStream.Position = 0;
                                            using (var memoryStream = new MemoryStream())
                                            {
                                                attachmentStream.CopyTo(memoryStream);
                                                byteArray = memoryStream.ToArray();
                                            }
                                            string attName = linkedRes.ContentDisposition.FileName;
                                            if (string.IsNullOrEmpty(attName))
                                                attName = linkedRes.ContentType.Name;
                                            if (string.IsNullOrEmpty(attName))
                                                attName = "Default";

                                            requestBodyLink = new Microsoft.Graph.Models.FileAttachment
                                            {
                                                Name = attName,
                                                ContentId = linkedRes.ContentId,
                                                ContentBytes = byteArray,
                                                ContentType = linkedRes.ContentType.MediaType,
                                                OdataType = "#microsoft.graph.fileAttachment",
                                                IsInline = linkedRes.ContentDisposition.Inline,
                                                Size = (int)linkedRes.ContentStream.Length
                                            };

                                            requestBodyLink.AdditionalData = new Dictionary<string, object>
                                    {
                {"@odata.mediaContentType", linkedRes.ContentType.MediaType},
                {"value", linkedRes.ContentType.MediaType}
            };

                                            try
                                            {
                                                await Constants.graphClientTar.Me.MailFolders[folderID].Messages[mess.Id].Attachments.PostAsync(requestBodyLink);
                                            }
                                            catch (Exception ex)
                                            {
                                                string exMessage = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + exMessage + " in DL.CMMSG.0166");
                                                if (((exMessage.IndexOf("Connection timed out", 0) != -1) || (exMessage.IndexOf("The OData request is not supported.", 0) != -1) ||
                                                        (exMessage.IndexOf("HttpRequestException", 0) != -1)
                                                    )
                                                    ||
                                                ((exMessage.IndexOf("TaskCanceledException", 0) != -1)
                                                    || (exMessage.IndexOf("does not have a factory registered to be parsed", 0) != -1)
                                                    || (exMessage.IndexOf("InvalidAuthenticationToken", 0) != -1) ||
                                                        (exMessage.IndexOf("IDX14100", 0) != -1) || (exMessage.IndexOf("JWT is not well formed", 0) != -1)
                                                        || (exMessage.IndexOf("the token is expired", 0) != -1))
                                                    )
                                                {
                                                    // Same one-retry rule as the earlier uploads. A
                                                    // failed refresh returns null after the message and
                                                    // any earlier resources were already created.
                                                    if (RefreshOTar() == false)
                                                    {
                                                        Log.WriteErrorLog("Token Refresh failed 001552");
                                                        return null;
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            await Constants.graphClientTar.Me.MailFolders[folderID].Messages[mess.Id].Attachments.PostAsync(requestBodyLink);
                                                        }
                                                        catch (Exception ex1)
                                                        {
                                                            var exMessage1 = string.Format("{0} exception caught", ex1);
                                                            Log.WriteErrorLog(" " + exMessage1 + " in DL.CMMSG.01756");
                                                        }
                                                    }
                                                }
                                            }


                                        }
                                    }

                                }
                            }

                        }
                        catch (Exception exMain)
                        {
                            string exMess = string.Format("{0} exception caught", exMain);
                            Log.WriteErrorLog("ListFolders failed - " + exMess);
                        }
                    }
                }
                // The created message is returned even when some linked-resource uploads failed,
                // because those failures are only logged.
                return mess;
            }
            catch (Exception ex)
            {
                var exMessage = string.Format("{0} exception caught", ex);
                // Returning null here hides how far the method got. The message may or may not
                // exist in the target folder.
                Log.WriteErrorLog(" " + exMessage + " in Dl.CMMSG.016");
                return null;
            }
        }

        /// <summary>
        /// Shows the line count held in iLongFileLineCount next to the status text. The labels must
        /// already be visible, via EnableLongFile, to be seen.
        /// </summary>
        public void DisplayLongFile() {
            Tab5LongFileStatus.StringValue = "Reading long file contents...";
            // Concatenating with an empty string turns the numeric count into text for the label.
            Tab5LogFileStatus1.StringValue = "" + iLongFileLineCount;
        }
        /// <summary>
        /// Hides both long-file labels. DisplayLongFile writes to them but never changes their
        /// visibility.
        /// </summary>
        public void DisableLongFile() {
            Tab5LongFileStatus.Hidden = true;
            Tab5LogFileStatus1.Hidden = true;
        }
        /// <summary>
        /// Shows both labels again so that the text set by DisplayLongFile can be seen.
        /// </summary>
        public void EnableLongFile() {
            Tab5LongFileStatus.Hidden = false;
            Tab5LogFileStatus1.Hidden = false;
        }

        /// <summary>
        /// Shows a blocking Abort/Retry/Ignore alert and reports the choice through
        /// IMAPAppendAlertReturnFlag. Abort and Ignore set it to 1. A successful reconnect, or an
        /// exception outside the reconnect block, sets it to 0. Only Abort also sets SkipFile.
        /// </summary>
        public void IMAPAppendAlert() {

            try {
                NSAlert alert = new NSAlert();
                alert.AlertStyle = NSAlertStyle.Warning;
                alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                alert.InformativeText = "Some problem encountered while saving the message, Connection lost. Try Again?";
                alert.MessageText = "Message Saving failed";
                alert.AddButton("Abort");
                alert.AddButton("Retry");
                alert.AddButton("Ignore");
                // RunModal blocks until a button is pressed. The value it returns is matched below
                // against the First, Second and Third button constants.
                nint intOk = alert.RunModal();
                // Buttons are numbered in the order they were added, so First is Abort, Second is
                // Retry and Third is Ignore. Reordering the AddButton calls changes the meaning of
                // each branch.
                if (intOk == (nint)(long)NSAlertButtonReturn.First) {
                    SkipFile = true;
                    IMAPAppendAlertReturnFlag = 1;
                }
                if (intOk == (nint)(long)NSAlertButtonReturn.Second) {
                    // The old client is disposed before the new one is built. If the constructor
                    // throws, imapClient still refers to the disposed instance, and the flag keeps
                    // its earlier value.
                    imapClient.Dispose();
                    int imapPort = 993;
                    // The 993 default is overwritten at once. A non-numeric IMAPPort throws
                    // outside the inner try, so the outer catch runs and sets the flag to 0.
                    imapPort = int.Parse(IMAPPort);
                    try {
                        // The new client reuses the stored host, user and password fields. Its
                        // timeout is 40000, and its security options combine the default, explicit
                        // SSL and implicit SSL flags.
                        imapClient = new ImapClient(IMAPHost, imapPort, IMAPEmail, IMAPPass);
                        imapClient.Timeout = 40000;
                        imapClient.SecurityOptions = Aspose.Email.Clients.SecurityOptions.UseDefault | Aspose.Email.Clients.SecurityOptions.SSLExplicit | Aspose.Email.Clients.SecurityOptions.SSLImplicit;
                        // 0 is set only after the client and its options are set without error, so
                        // a caller can treat it as permission to retry the save.
                        IMAPAppendAlertReturnFlag = 0;

                    }
                    catch (Exception ex) {
                       var exMessage = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + exMessage + " in VC.IAA01");
                    }
                }
                if (intOk == (nint)(long)NSAlertButtonReturn.Third) {
                    IMAPAppendAlertReturnFlag = 1;
                }
            }
            catch (Exception ex)
            {
               var exMessage = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exMessage + " in VC.IAA02");
                // Any exception in showing the alert or handling the choice resets the flag to 0,
                // the same value a successful Retry leaves.
                IMAPAppendAlertReturnFlag = 0;
            }
        }


    }
}
