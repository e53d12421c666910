// Replacement for Aspose.Email's mbox reader and writer, written from the app's calls; hands on to
// MimeKit's MimeParser in MimeFormat.Mbox. Messages are split at lines that start with "From ".
// A stream that does not start with such a line holds no message: ReadNextMessage returns null.
// The writer appends in mboxrd form: a "From sender asctime-date" line, the message with LF line
// ends and ">" put before every line that starts with ">"s and "From ", then an empty line.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
    public class MboxLoadOptions
    {
    }

    public class MboxrdStorageReader : IDisposable
    {
        private readonly string path;
        private Stream stream;
        private long start;
        private MimeParser parser;

        /// <summary>Reads the file at path; it is opened on first use.</summary>
        public MboxrdStorageReader(string path, MboxLoadOptions options)
        {
            this.path = path;
        }

        /// <summary>Reads from the stream's current position; the stream stays the caller's.</summary>
        public MboxrdStorageReader(Stream stream, MboxLoadOptions options)
        {
            this.stream = stream;
            start = stream.Position;
        }

        private Stream Source
        {
            get
            {
                if (stream == null)
                {
                    stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                }
                return stream;
            }
        }

        /// <summary>The next message, or null at the end (or when the rest cannot be read as mbox).</summary>
        public MailMessage ReadNextMessage()
        {
            if (parser == null)
            {
                parser = new MimeParser(Source, MimeFormat.Mbox);
            }
            if (parser.IsEndOfStream)
            {
                return null;
            }
            try
            {
                return new MailMessage(parser.ParseMessage());
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>Counts the lines that start with "From ", from the start; the read position is kept.</summary>
        public int GetTotalItemsCount()
        {
            Stream s = Source;
            long keep = s.Position;
            s.Position = start;
            int count = 0;
            int matched = 0;
            byte[] from = Encoding.ASCII.GetBytes("From ");
            byte[] buffer = new byte[65536];
            int n;
            while ((n = s.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (buffer[i] == '\n')
                    {
                        matched = 0;
                    }
                    else if (matched >= 0)
                    {
                        matched = buffer[i] == from[matched] ? matched + 1 : -1;
                        if (matched == from.Length)
                        {
                            count++;
                            matched = -1;
                        }
                    }
                }
            }
            s.Position = keep;
            return count;
        }

        public void Dispose()
        {
            if (path != null && stream != null)
            {
                stream.Dispose();
            }
            stream = null;
            parser = null;
        }
    }

    public class MboxrdStorageWriter : IDisposable
    {
        private readonly FileStream stream;

        /// <summary>Appends to the file, creating it if missing (the app's only call passes append true).</summary>
        public MboxrdStorageWriter(string path, bool append)
        {
            stream = new FileStream(path, FileMode.Append, FileAccess.Write);
        }

        public void WriteMessage(MailMessage message)
        {
            DateTimeOffset date = message.Mime.Date == DateTimeOffset.MinValue ? DateTimeOffset.UtcNow : message.Mime.Date;
            string sender = message.From?.Address ?? "";
            string line = "From " + (sender.Length > 0 ? sender : "MAILER-DAEMON") + " "
                + date.UtcDateTime.ToString("ddd MMM ", CultureInfo.InvariantCulture)
                + date.UtcDateTime.Day.ToString().PadLeft(2)
                + date.UtcDateTime.ToString(" HH:mm:ss yyyy", CultureInfo.InvariantCulture) + "\n";
            MemoryStream ms = new MemoryStream();
            message.Mime.WriteTo(MailMessage.UnixFormat, ms);
            byte[] data = ms.ToArray();
            MemoryStream output = new MemoryStream();
            output.Write(Encoding.ASCII.GetBytes(line));
            bool lineStart = true;
            for (int i = 0; i < data.Length; i++)
            {
                if (lineStart && IsFromLine(data, i))
                {
                    output.WriteByte((byte)'>');
                }
                output.WriteByte(data[i]);
                lineStart = data[i] == '\n';
            }
            output.Write(Encoding.ASCII.GetBytes(lineStart ? "\n" : "\n\n"));
            output.WriteTo(stream);
            stream.Flush();
        }

        private static bool IsFromLine(byte[] data, int i)
        {
            while (i < data.Length && data[i] == '>')
            {
                i++;
            }
            return i + 5 <= data.Length && Encoding.ASCII.GetString(data, i, 5) == "From ";
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }
}
