using System;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
    /// <summary>
    /// Feeds the Tab3 outline from the Node tree. The top level (null item) holds the root node
    /// itself, so the outline shows Root with the scanned folders and files below it.
    /// </summary>
    public class Tab2TableDataSource : NSOutlineViewDataSource
    {
        public Node RootNode;
        public Tab2TableDataSource(Node rootNode)
        {
            RootNode = rootNode;
        }
        public override nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
        {
            if (item == null)
            {
                return RootNode == null ? 0 : 1;
            }
            return ((Node)item).NodeList.Count;
        }
        public override NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
        {
            if (item == null)
            {
                return RootNode;
            }
            return ((Node)item).NodeList[(int)childIndex];
        }
        public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
        {
            return ((Node)item).HasChildren;
        }
    }
}
