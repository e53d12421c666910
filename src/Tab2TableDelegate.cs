using System;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
    /// <summary>
    /// Shows each Tab3 outline row as a three-state check box with the node's display name. A click
    /// checks or unchecks the node's whole subtree, and each parent becomes checked (2), unchecked
    /// (1) or mixed (3) from its children.
    /// </summary>
    public class Tab2TableDelegate : NSOutlineViewDelegate
    {
        private Tab2TableDataSource DataSource;
        public Tab2TableDelegate(Tab2TableDataSource datasource)
        {
            DataSource = datasource;
        }
        public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            Node node = (Node)item;
            NSButton view = new NSButton();
            view.SetButtonType(NSButtonType.Switch);
            view.AllowsMixedState = true;
            view.Title = node.DisplayName;
            view.ToolTip = node.FullName;
            view.State = node.State == 2 ? NSCellStateValue.On : (node.State == 3 ? NSCellStateValue.Mixed : NSCellStateValue.Off);
            view.Activated += (sender, e) =>
            {
                SetState(node, view.State == NSCellStateValue.Off ? 1 : 2);
                for (Node parent = node.Parent; parent != null; parent = parent.Parent)
                {
                    bool bAllOn = parent.NodeList.TrueForAll(x => x.State == 2);
                    bool bAllOff = parent.NodeList.TrueForAll(x => x.State == 1);
                    parent.State = bAllOn ? 2 : (bAllOff ? 1 : 3);
                }
                outlineView.ReloadData();
            };
            return view;
        }
        private void SetState(Node node, int state)
        {
            node.State = state;
            foreach (Node cnode in node.leaf)
            {
                SetState(cnode, state);
            }
        }
    }
}
