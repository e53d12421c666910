using System;
using System.Collections.Generic;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
    /// <summary>
    /// A row of the Tab2 list of chosen files and folders: the Tab1 table's row under the name the
    /// Tab2 code uses.
    /// </summary>
    public class Tab2TableU : Tab1Table
    {
        public Tab2TableU(string title) : base(title)
        {
        }
    }
    /// <summary>
    /// The Tab2 list's data source: Tab2TableUList is the Tab1 data source's row list.
    /// </summary>
    public class Tab2TableUDataSource : Tab1TableDataSource
    {
        public List<Tab1Table> Tab2TableUList
        {
            get { return Tab1TableList; }
        }
    }
}
