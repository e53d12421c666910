// Replacement for Aspose.Email's MAPI message, written from the app's calls. A MapiMessage is a
// view of a MailMessage (MimeKit) with Outlook's field names; it is written as .msg by MsgKit and
// read from .msg by MsgReader (a contact .msg carries a MapiContact). DeliveryTime is the mail's
// Date in UTC. Attachments are the mail's attachments followed by its linked resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Aspose.Email.Mapi
{
    public enum BodyContentType
    {
        PlainText,
        Html,
        Rtf
    }

    public enum MapiRecipientType
    {
        MAPI_TO = 1
    }

    public enum ContactSaveFormat
    {
        Msg
    }

    /// <summary>An item that MapiMessage.ToMapiMessageItem gives and a data file folder takes.</summary>
    public interface IMapiMessageItem
    {
    }

    /// <summary>MsgKit always writes Unicode .msg files, so the one option is Unicode.</summary>
    public class MapiConversionOptions
    {
        private MapiConversionOptions()
        {
        }

        public static MapiConversionOptions UnicodeFormat { get; } = new MapiConversionOptions();
    }

    public class MapiAttachment
    {
        private readonly AttachmentBase part;

        internal MapiAttachment(AttachmentBase part)
        {
            this.part = part;
            string name = part.FileNameOrEmpty;
            if (name.Length > 0)
            {
                LongFileName = FileName = DisplayName = name;
            }
            else if (part.Entity is MimeKit.MessagePart mp && mp.Message != null)
            {
                DisplayName = mp.Message.Subject;
            }
        }

        /// <summary>The attachment's file name, or null when it has none.</summary>
        public string LongFileName { get; }
        public string FileName { get; }

        /// <summary>The file name; for a nameless attached message, its subject.</summary>
        public string DisplayName { get; }

        public void Save(string path)
        {
            using (FileStream fs = File.Create(path))
            {
                part.ContentStream.Position = 0;
                part.ContentStream.CopyTo(fs);
            }
        }
    }

    public class MapiMessage : IMapiMessageItem
    {
        internal readonly MailMessage Mail;
        private readonly IMapiMessageItem item;

        private MapiMessage(MailMessage mail, IMapiMessageItem item)
        {
            Mail = mail;
            this.item = item;
        }

        public static MapiMessage FromMailMessage(MailMessage message)
        {
            return FromMailMessage(message, MapiConversionOptions.UnicodeFormat);
        }

        public static MapiMessage FromMailMessage(MailMessage message, MapiConversionOptions options)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            return new MapiMessage(message, null);
        }

        /// <summary>Reads a .msg file; a contact's fields come with it.</summary>
        public static MapiMessage Load(string path)
        {
            MapiContact contact = null;
            using (MsgReader.Outlook.Storage.Message msg = new MsgReader.Outlook.Storage.Message(path, FileAccess.Read))
            {
                if (msg.Type == MsgReader.Outlook.MessageType.Contact)
                {
                    contact = MapiContact.FromMsg(msg);
                }
            }
            return new MapiMessage(MailMessage.Load(path), contact);
        }

        /// <summary>The contact or appointment the message carries (an appointment from a text/calendar view), else itself.</summary>
        public IMapiMessageItem ToMapiMessageItem()
        {
            if (item != null)
            {
                return item;
            }
            AlternateView view = Mail.AlternateViews.FirstOrDefault(v => v.ContentType.MediaType == "text/calendar");
            if (view != null)
            {
                return MapiCalendar.FromIcs(((MimeKit.TextPart)view.Entity).Text);
            }
            return this;
        }

        public string Subject => Mail.Subject;
        public string Body => Mail.Body;
        public DateTime DeliveryTime => Mail.Date;
        public string SenderEmailAddress => Mail.From?.Address ?? "";

        /// <summary>Display names (else addresses) of the To recipients, joined with "; ".</summary>
        public string DisplayTo => Display(Mail.To);
        public string DisplayCc => Display(Mail.CC);

        public IReadOnlyList<MapiAttachment> Attachments
        {
            get
            {
                return Mail.Attachments.Cast<AttachmentBase>().Concat(Mail.LinkedResources).Select(a => new MapiAttachment(a)).ToList();
            }
        }

        private static string Display(MailAddressCollection list)
        {
            return string.Join("; ", list.Select(a => a.DisplayName.Length > 0 ? a.DisplayName : a.Address));
        }
    }
}
