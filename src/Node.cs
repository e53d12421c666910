using System;
using System.Collections.Generic;
using Foundation;

namespace MacMBoxExport
{
    /// <summary>
    /// One item of the Tab3 tree: the root (itemFlag 0), a folder (1) or a mailbox file (2).
    /// State is 1 unchecked, 2 checked, 3 mixed.
    /// </summary>
    public class Node : NSObject
    {
        /// <summary>
        /// This is the same list that leaf exposes. The constructor never sets Parent, so callers
        /// must link it for checkbox changes to reach ancestors.
        /// </summary>
        public List<Node> NodeList = new List<Node>();
        public string Name { get; set; }
        public string FullName { get; set; }
        public long Id { get; set; }
        public long ParentId { get; set; }
        public int itemFlag { get; set; }
        public int FileIndex { get; set; }
        public string Root { get; set; }
        public string SuperRoot { get; set; }
        public string DisplayName { get; set; }
        public int Kind { get; set; }
        public Node Parent { get; set; }
        /// <summary>
        /// New nodes start checked (2), so everything is selected until the user unchecks it.
        /// </summary>
        public int State { get; set; } = 2;

        public Node(string name, string fullName, long id, long parentId, int itemFlag, int fileIndex, string root, string superRoot, string displayName, int kind)
        {
            Name = name;
            FullName = fullName;
            Id = id;
            ParentId = parentId;
            this.itemFlag = itemFlag;
            FileIndex = fileIndex;
            Root = root;
            SuperRoot = superRoot;
            DisplayName = displayName;
            Kind = kind;
        }

        public IEnumerable<Node> leaf
        {
            get { return NodeList; }
        }

        public bool HasChildren
        {
            get { return NodeList.Count > 0; }
        }
    }
}
