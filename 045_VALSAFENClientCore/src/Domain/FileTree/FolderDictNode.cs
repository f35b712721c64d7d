/*
 * Folder node that keeps its children in a hash dictionary keyed by the pair of the child's
 * IsContainer flag and its name, with MacFinderNameIsFolderTupleComparer as the key comparer. Name
 * lookups go straight to the dictionary, but positional access is not supported, so the folders
 * Tree builds by default cannot be read with Get(index).
 */
using VALSAFEN.Client.Core.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALSAFEN.Client.Core.Domain.FileTree
{
    public class FolderDictNode : FolderNode
    {
        private readonly Dictionary<Tuple<bool, string>, Node> nodes = new Dictionary<Tuple<bool, string>, Node>(10, MacFinderNameIsFolderTupleComparer.Comparer);

        public FolderDictNode(string name, Node parent) : base(name, parent) { }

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

        /// <summary>
        /// Dictionary order is not an index, so FolderNode.Get on this type always throws.
        /// </summary>
        protected override Node GetByIndex(int index)
        {
            throw new NotSupportedException("GetByIndex");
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
            try
            {
                // The key uses node.IsContainer, so folders are stored under the same flag that
                // GetFolderByName searches with, and files under the one GetFileByName uses.
                nodes.Add(new Tuple<bool, string>(node.IsContainer, node.Name), node);
            }
            catch (ArgumentException)
            {
                // Dictionary.Add reports a repeated key with ArgumentException, and that is turned
                // into DuplicatedNameException naming the child and this folder's path.
                throw new DuplicatedNameException(string.Format("Duplication found. '{0}' already exsists in '{1}'", node.Name, this.Path));
            }
        }

        protected override void RemoveNode(Node node)
        {
            nodes.Remove(new Tuple<bool, string>(node.IsContainer, node.Name));
        }
    }
}
