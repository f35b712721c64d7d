/*
 * Folder node that keeps its children in a SortedList keyed by the pair of IsContainer flag and
 * name, ordered by MacFinderNameIsFolderTupleComparer. Because the list stays sorted, Nodes and
 * Get(index) both return children in comparer order, and name lookups use the list's binary
 * search.
 */
using VALSAFEN.Client.Core.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALSAFEN.Client.Core.Domain.FileTree
{
    public class FolderListNode : FolderNode
    {
        private readonly SortedList<Tuple<bool, string>, Node> nodes = new SortedList<Tuple<bool, string>, Node>(10, MacFinderNameIsFolderTupleComparer.Comparer);

        public FolderListNode(string name, Node parent) : base(name, parent) { }

        public override Node[] Nodes
        {
            get { return nodes.Values.ToArray(); }
        }

        public override bool HasNodes
        {
            get { return nodes.Count > 0; }
        }

        public override int NodesCount
        {
            get { return nodes.Count; }
        }

        protected override Node GetByIndex(int index)
        {
            // The index counts positions in sorted order, not insertion order. An index outside
            // 0..NodesCount-1 makes the list throw ArgumentOutOfRangeException.
            return nodes.Values[index];
        }

        private Node GetNodeByName(string nodeName, bool isFolder)
        {
            Node node;
            if (nodes.TryGetValue(new Tuple<bool, string>(isFolder, nodeName), out node))
            {
                return node;
            }
            return null;
        }

        protected override Node GetFileByName(string nodeName)
        {
            return GetNodeByName(nodeName, false);
        }

        protected override Node GetFolderByName(string nodeName)
        {
            return GetNodeByName(nodeName, true);
        }

        protected override void AddNode(Node node)
        {
            var key = new Tuple<bool, string>(node.IsContainer, node.Name);

            // This check runs before the indexer set, because assigning to an existing key would
            // quietly replace the child instead of failing.
            if (nodes.ContainsKey(key))
            {
                throw new DuplicatedNameException(string.Format("Duplication found. '{0}' already exsists in '{1}'", node.Name, Path));
            }

            nodes[key] = node;
        }

        protected override void RemoveNode(Node node)
        {
            nodes.Remove(new Tuple<bool, string>(node.IsContainer, node.Name));
        }
    }
}
