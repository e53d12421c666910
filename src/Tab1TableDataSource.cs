/*
 * Tab1Table is one row holding a title; the data source reports how many rows its public list
 * holds, and Tab1TableDelegate shows each row's Title by index.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using Aspose.Email.Mapi;

namespace MacMBoxExport
{
    public class Tab1Table
    {
        public string Title { get; set; } = "";
        public Tab1Table()
        {
        }
        public Tab1Table(string title)
        {
            Title = title;
        }
    } 
    public class Tab1TableDataSource : NSTableViewDataSource
    {
        /// <summary>
        /// Callers edit this list directly; GetRowCount rereads Count on each call.
        /// </summary>
        public List<Tab1Table> Tab1TableList = new List<Tab1Table>();
        public Tab1TableDataSource()
        {
        }
        public override nint GetRowCount(NSTableView tableView)
        {
            return Tab1TableList.Count;
        }
    }
}
