// Replacement for Aspose.Email's appointment classes, written from the app's calls; hands on to
// Ical.Net. Appointment.Load reads the first VEVENT of an ICS file (a missing END:VCALENDAR is
// added). MapiCalendar keeps the parsed event: its Subject and
// Attendees write through to it and Save writes it back as ICS. StartDate/EndDate are UTC for
// timed events and the plain date for all-day ones. Billing and Mileage have no ICS property and
// stay null; ReminderFileParameter is the sound file of an AUDIO alarm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Email.Calendar;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using Ical.Net.Serialization;

namespace Aspose.Email.Calendar
{
    public enum AppointmentSaveFormat
    {
        Ics
    }

    public class Appointment
    {
        private readonly Ical.Net.Calendar calendar;

        private Appointment(Ical.Net.Calendar calendar)
        {
            this.calendar = calendar;
        }

        public static Appointment Load(string path)
        {
            return new Appointment(Ics.Parse(File.ReadAllText(path)));
        }

        public MailAddressCollection Attendees
        {
            get
            {
                MailAddressCollection list = new MailAddressCollection();
                foreach (Attendee a in calendar.Events[0].Attendees)
                {
                    list.Add(new MailAddress(Ics.Email(a.Value), a.CommonName));
                }
                return list;
            }
        }

        /// <summary>The event as a meeting request: a text/calendar view with METHOD:REQUEST.</summary>
        public AlternateView RequestApointment()
        {
            calendar.Method = "REQUEST";
            MimeKit.TextPart part = new MimeKit.TextPart("calendar");
            part.ContentType.Parameters.Add("method", "REQUEST");
            part.SetText(Encoding.UTF8, new CalendarSerializer().SerializeToString(calendar));
            return new AlternateView(part);
        }
    }

    internal static class Ics
    {
        /// <summary>Parses ICS text, keeping only its first event.</summary>
        internal static Ical.Net.Calendar Parse(string text)
        {
            if (text.IndexOf("END:VCALENDAR", StringComparison.OrdinalIgnoreCase) < 0)
            {
                text = text.TrimEnd() + "\r\nEND:VCALENDAR\r\n";
            }
            Ical.Net.Calendar cal = Ical.Net.Calendar.Load(text);
            if (cal == null || cal.Events.Count == 0)
            {
                throw new InvalidDataException("The calendar holds no VEVENT.");
            }
            while (cal.Events.Count > 1)
            {
                cal.Events.Remove(cal.Events[1]);
            }
            return cal;
        }

        internal static string Email(Uri uri)
        {
            if (uri == null)
            {
                return "";
            }
            string s = uri.OriginalString;
            return s.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase) ? s.Substring(7) : s;
        }
    }
}

namespace Aspose.Email.Mapi
{
    public class MapiRecipientCollection
    {
        internal readonly List<MailAddress> Items = new List<MailAddress>();

        /// <summary>Adds a recipient; address and name may also be given as "Name &lt;address&gt;".</summary>
        public void Add(string address, string displayName, MapiRecipientType type)
        {
            string email = MailAddress.Parse(address).Address;
            MailAddress named = MailAddress.Parse(displayName);
            string name = named.DisplayName.Length > 0 ? named.DisplayName : (displayName ?? "").Trim();
            Items.Add(new MailAddress(email, name == email ? "" : name));
        }
    }

    public class MapiCalendarAttendees
    {
        public MapiRecipientCollection AppointmentRecipients { get; set; } = new MapiRecipientCollection();
        public bool ResponseRequested { get; set; }
    }

    public class MapiCalendar : IMapiMessageItem
    {
        private readonly Ical.Net.Calendar calendar;
        private readonly CalendarEvent ev;

        private MapiCalendar(Ical.Net.Calendar calendar)
        {
            this.calendar = calendar;
            calendar.Method = null;
            ev = calendar.Events[0];
        }

        internal static MapiCalendar FromIcs(string text)
        {
            return new MapiCalendar(Ics.Parse(text));
        }

        public string Subject
        {
            get { return ev.Summary ?? ""; }
            set { ev.Summary = value; }
        }

        public DateTime StartDate => Time(ev.DtStart);
        public DateTime EndDate => Time(ev.DtEnd ?? ev.DtStart?.Add(ev.Duration ?? default(Duration)));
        public bool IsAllDay => ev.IsAllDay;
        public string Location => ev.Location;
        public bool ReminderSet => ev.Alarms.Count > 0;
        public string ReminderFileParameter => ev.Alarms.FirstOrDefault(a => a.Action == "AUDIO")?.Attachment?.Uri?.ToString();
        public string Billing => null;
        public string Mileage => null;
        public string[] Categories => ev.Categories.ToArray();

        public MapiCalendarAttendees Attendees
        {
            set
            {
                ev.Attendees.Clear();
                foreach (MailAddress m in value.AppointmentRecipients.Items)
                {
                    Attendee at = new Attendee("mailto:" + m.Address) { Rsvp = value.ResponseRequested };
                    if (m.DisplayName.Length > 0)
                    {
                        at.CommonName = m.DisplayName;
                    }
                    ev.Attendees.Add(at);
                }
            }
        }

        internal string ToIcs()
        {
            return new CalendarSerializer().SerializeToString(calendar);
        }

        public void Save(string path, AppointmentSaveFormat format)
        {
            File.WriteAllText(path, ToIcs(), new UTF8Encoding(false));
        }

        private static DateTime Time(CalDateTime t)
        {
            if (t == null)
            {
                return DateTime.MinValue;
            }
            return t.HasTime ? t.AsUtc : t.Value;
        }
    }
}
