// Stand-in for the macOS host's AppKit table and outline views (Xamarin.Mac names and signatures), written
// from the app's calls: rows and cells come from the app's data source and delegate objects.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AppKit
{
    public class NSTableColumn : NSObject
    {
        public virtual string Title { get; set; } = "";
    }

    public class NSTableViewDataSource : NSObject
    {
        public virtual nint GetRowCount(NSTableView tableView)
        {
            return 0;
        }
    }

    public class NSTableViewDelegate : NSObject
    {
        public virtual NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            return null;
        }

        public virtual bool ShouldSelectRow(NSTableView tableView, nint row)
        {
            return true;
        }
    }

    public class NSOutlineViewDataSource : NSObject
    {
        public virtual nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
        {
            return 0;
        }

        public virtual NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
        {
            return null;
        }

        public virtual bool ItemExpandable(NSOutlineView outlineView, NSObject item)
        {
            return false;
        }
    }

    public class NSOutlineViewDelegate : NSObject
    {
        public virtual NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            return null;
        }
    }

    public class NSTableView : NSControl
    {
        internal readonly List<NSTableColumn> Columns = new List<NSTableColumn>();
        internal SortedSet<int> Selection = new SortedSet<int>();

        public virtual NSTableViewDataSource DataSource { get; set; }

        public virtual NSTableViewDelegate Delegate { get; set; }

        public virtual NSIndexSet SelectedRows
        {
            get { return new NSIndexSet(Selection.Select(i => (nuint)i)); }
        }

        internal virtual int RowCount
        {
            get { return DataSource == null ? 0 : (int)DataSource.GetRowCount(this); }
        }

        // Rows are asked for afresh whenever they are shown; a reload only drops selected rows that
        // no longer exist, as AppKit does.
        public virtual void ReloadData()
        {
            int count = RowCount;
            Selection.RemoveWhere(i => i >= count);
        }

        public virtual void ScrollRowToVisible(nint row)
        {
        }

        // No view reuse: every cell view is made anew by the delegate.
        public virtual NSView MakeView(string identifier, NSObject owner)
        {
            return null;
        }
    }

    public class NSOutlineView : NSTableView
    {
        public new virtual NSOutlineViewDataSource DataSource { get; set; }

        public new virtual NSOutlineViewDelegate Delegate { get; set; }

        internal override int RowCount
        {
            get { return Rows().Count; }
        }

        // Every row is listed expanded (see Rows).
        public virtual void ExpandItem(NSObject item, bool expandChildren)
        {
        }

        // Every row of the tree, expanded or not, in display order, with its depth.
        internal List<KeyValuePair<NSObject, int>> Rows()
        {
            var rows = new List<KeyValuePair<NSObject, int>>();
            if (DataSource != null)
            {
                AddRows(rows, null, 0);
            }
            return rows;
        }

        private void AddRows(List<KeyValuePair<NSObject, int>> rows, NSObject parent, int depth)
        {
            nint count = DataSource.GetChildrenCount(this, parent);
            for (nint i = 0; i < count; i++)
            {
                NSObject child = DataSource.GetChild(this, i, parent);
                rows.Add(new KeyValuePair<NSObject, int>(child, depth));
                if (DataSource.ItemExpandable(this, child))
                {
                    AddRows(rows, child, depth + 1);
                }
            }
        }
    }
}
