using System;
using AppKit;

namespace MacMBoxExport
{
    /// <summary>
    /// Shows the Tab2 list's "Files/ Folders" column as the Tab1 table's delegate does.
    /// </summary>
    public class Tab2TableUDelegate : Tab1TableDelegate
    {
        public Tab2TableUDelegate(Tab2TableUDataSource datasource) : base(datasource)
        {
        }
    }
}
