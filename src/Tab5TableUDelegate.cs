using System;
using AppKit;

namespace MacMBoxExport
{
    public class Tab5TableUDelegate : NSTableViewDelegate
    {
        private const string CellIdentifier = "Tab5Cell";
        private Tab5TableUDataSource DataSource;
        public Tab5TableUDelegate(Tab5TableUDataSource datasource)
        {
            DataSource = datasource;
        }
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            // Reuses a cell by identifier. Only a new cell gets the setup below, and a reused one
            // already has it.
            NSTextField view = (NSTextField)tableView.MakeView(CellIdentifier, this);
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
            Tab5TableU item = DataSource.Tab5TableUList[(int)row];
            // Columns are matched by their title text, so renaming a column leaves its cells
            // without a value from the row.
            switch (tableColumn.Title)
            {
                case "File":
                    view.StringValue = item.File;
                    break;
                case "Mails":
                    view.StringValue = item.Mails;
                    break;
                case "Contacts":
                    view.StringValue = item.Contacts;
                    break;
                case "Calendars":
                    view.StringValue = item.Calendars;
                    break;
                case "Others":
                    view.StringValue = item.Others;
                    break;
                case "Status":
                    view.StringValue = item.Status;
                    break;
            }
            // The tooltip shows the full text that tail truncation cuts off.
            view.ToolTip = view.StringValue;
            return view;
        }
    }
}
