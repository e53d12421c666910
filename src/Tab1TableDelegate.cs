using System;
using AppKit;

namespace MacMBoxExport
{
    public class Tab1TableDelegate : NSTableViewDelegate
    {
        /// <summary>
        /// Reused cells are looked up by this identifier, so new cells must be tagged with the same
        /// value.
        /// </summary>
        private const string CellIdentifier = "ProdCell";
        private Tab1TableDataSource DataSource;
        public Tab1TableDelegate()
        {
        }
        public Tab1TableDelegate(Tab1TableDataSource datasource)
        {
            DataSource = datasource;
        }
        public override bool ShouldSelectRow(NSTableView tableView, nint row)
        {
            return true;
        }
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            // This pattern allows you reuse existing views when they are no-longer in use.
            // If the returned view is null, you instance up a new view
            // If a non-null view is returned, you modify it enough to reflect the new data
            NSTextField view = (NSTextField)tableView.MakeView(CellIdentifier, this);
            // These settings are applied only when a cell is first created; reused cells keep
            // them.
            if (view == null)
            {
                view = new NSTextField();
                view.Identifier = CellIdentifier;
                view.BackgroundColor = NSColor.Clear;
                view.Bordered = false;
                view.Selectable = false;
                view.Editable = false;
                view.Cell.LineBreakMode = NSLineBreakMode.TruncatingTail;
            }

            // Setup view based on the column selected
            if (tableColumn.Title == "Files/ Folders")
            {
                // The row indexes the list directly, so the list must not shrink before the table
                // reloads. Cells under any other column title keep whatever text they last showed.
                view.StringValue = DataSource.Tab1TableList[(int)row].Title;
                view.ToolTip = DataSource.Tab1TableList[(int)row].Title;
            }
            return view;
        }
    }
}
