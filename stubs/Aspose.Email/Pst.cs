// PLAIN STAND-IN for Aspose.Email's PST writer (no served package writes Outlook .pst files),
// written from the app's calls. The "PST" file is a journal in JSON Lines: UTF-8, one JSON object
// per line, each line appended (and the file closed) as the call happens, so the file is complete
// after every call and Dispose has nothing to flush. Read it back by replaying the lines in order:
//   {"op":"store","format":"pst-stand-in/1","version":"Unicode"}              first line
//   {"op":"folder","id":1,"parent":0,"name":"","class":"IPF.Note"}            the root folder
//   {"op":"name","name":"..."}                                                Store.ChangeDisplayName
//   {"op":"folder","id":N,"parent":P,"name":"...","class":"IPF.Note"}         AddSubFolder (class
//                                                                             "IPF.Contact", "IPF.Appointment", ...)
//   {"op":"message","folder":N,"subject":"...","eml":"<base64 of the RFC 822 message>"}
//   {"op":"contact","folder":N,"subject":"...","fields":{...MapiContact's properties...}}
//   {"op":"appointment","folder":N,"subject":"...","ics":"<the VCALENDAR text>"}
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public class PersonalStorage : IDisposable
    {
        private readonly string path;
        private int lastId;

        private PersonalStorage(string path)
        {
            this.path = path;
            Store = new MessageStore(this);
        }

        /// <summary>Creates (or empties) the file at path and writes the store and root folder lines.</summary>
        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            File.WriteAllText(path, "");
            PersonalStorage pst = new PersonalStorage(path);
            pst.Write(new { op = "store", format = "pst-stand-in/1", version = version.ToString() });
            pst.RootFolder = new FolderInfo(pst, 0, "", "IPF.Note");
            return pst;
        }

        public FolderInfo RootFolder { get; private set; }
        public MessageStore Store { get; }

        internal int NextId()
        {
            return ++lastId;
        }

        internal void Write(object record)
        {
            File.AppendAllText(path, JsonSerializer.Serialize(record) + "\n", new UTF8Encoding(false));
        }

        public void Dispose()
        {
        }
    }

    public class MessageStore
    {
        private readonly PersonalStorage pst;

        internal MessageStore(PersonalStorage pst)
        {
            this.pst = pst;
        }

        public void ChangeDisplayName(string name)
        {
            pst.Write(new { op = "name", name });
        }
    }

    public class FolderInfo
    {
        private readonly PersonalStorage pst;
        private readonly int id;
        private readonly string name;
        private readonly List<FolderInfo> subFolders = new List<FolderInfo>();

        internal FolderInfo(PersonalStorage pst, int parent, string name, string containerClass)
        {
            this.pst = pst;
            this.name = name;
            id = pst.NextId();
            pst.Write(new { op = "folder", id, parent, name, @class = containerClass });
        }

        /// <summary>The sub-folder of that name (any case), or null.</summary>
        public FolderInfo GetSubFolder(string name)
        {
            return subFolders.FirstOrDefault(f => string.Equals(f.name, name, StringComparison.OrdinalIgnoreCase));
        }

        public FolderInfo AddSubFolder(string name)
        {
            return AddSubFolder(name, "IPF.Note");
        }

        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            FolderInfo f = new FolderInfo(pst, id, name, containerClass);
            subFolders.Add(f);
            return f;
        }

        public void AddMessage(MapiMessage message)
        {
            AddMapiMessageItem(message);
        }

        /// <summary>Adds a message, a contact or an appointment (a message carrying one adds that).</summary>
        public void AddMapiMessageItem(IMapiMessageItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            if (item is MapiMessage carrier)
            {
                item = carrier.ToMapiMessageItem();
            }
            if (item is MapiContact contact)
            {
                pst.Write(new { op = "contact", folder = id, subject = contact.Subject, fields = contact });
            }
            else if (item is MapiCalendar calendar)
            {
                pst.Write(new { op = "appointment", folder = id, subject = calendar.Subject, ics = calendar.ToIcs() });
            }
            else
            {
                MapiMessage message = (MapiMessage)item;
                MemoryStream eml = new MemoryStream();
                message.Mail.Save(eml, SaveOptions.DefaultEml);
                pst.Write(new { op = "message", folder = id, subject = message.Subject, eml = Convert.ToBase64String(eml.ToArray()) });
            }
        }
    }
}
