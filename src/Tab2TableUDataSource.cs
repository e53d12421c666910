using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
    public class Tab2TableU
    {
        public string Title { get; set; } = "";
        public Tab2TableU(string title)
        {
            Title = title;
        }
    }
    /// <summary>
    /// The Tab2 list of chosen files and folders. The row count always equals Tab2TableUList.Count.
    /// </summary>
    public class Tab2TableUDataSource : NSTableViewDataSource
    {
        public List<Tab2TableU> Tab2TableUList = new List<Tab2TableU>();
        public Tab2TableUDataSource()
        {
        }
        public override nint GetRowCount(NSTableView tableView)
        {
            return Tab2TableUList.Count;
        }
    }
}
