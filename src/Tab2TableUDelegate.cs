using System;
using AppKit;

namespace MacMBoxExport
{
    public class Tab2TableUDelegate : NSTableViewDelegate
    {
        private const string CellIdentifier = "Tab2Cell";
        private Tab2TableUDataSource DataSource;
        public Tab2TableUDelegate(Tab2TableUDataSource datasource)
        {
            DataSource = datasource;
        }
        public override bool ShouldSelectRow(NSTableView tableView, nint row)
        {
            return true;
        }
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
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
            view.StringValue = DataSource.Tab2TableUList[(int)row].Title;
            view.ToolTip = DataSource.Tab2TableUList[(int)row].Title;
            return view;
        }
    }
}
