using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
    public class Tab5TableU
    {
        public string File { get; set; } = "";
        public string Mails { get; set; } = "";
        public string Contacts { get; set; } = "";
        public string Calendars { get; set; } = "";
        public string Others { get; set; } = "";
        public string Status { get; set; } = "";
        /// <summary>
        /// The constructor overwrites the empty defaults, so null arguments stay null.
        /// </summary>
        public Tab5TableU(string file, string mails, string contacts, string calendars, string others, string status)
        {
            File = file;
            Mails = mails;
            Contacts = contacts;
            Calendars = calendars;
            Others = others;
            Status = status;
        }
    }
    /// <summary>
    /// The Tab5 export status table, one row per source. The row count always equals
    /// Tab5TableUList.Count.
    /// </summary>
    public class Tab5TableUDataSource : NSTableViewDataSource
    {
        /// <summary>
        /// This is a public field. Rows added here appear after the table's ReloadData, because the
        /// row count is read from this list.
        /// </summary>
        public List<Tab5TableU> Tab5TableUList = new List<Tab5TableU>();
        public Tab5TableUDataSource()
        {
        }
        public override nint GetRowCount(NSTableView tableView)
        {
            return Tab5TableUList.Count;
        }
    }
}
