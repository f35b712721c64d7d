/*
 * Leaf node of the file tree: it holds no children, so every lookup, add and remove override
 * throws NotSupportedException, and traversal reports it through OnFile.
 */
using System;

namespace VALSAFEN.Client.Core.Domain.FileTree
{
    public class FileNode : Node
    {
        /// <summary>
        /// Shared zero-length array returned by Nodes, so asking a file for children allocates
        /// nothing and callers can loop without a null check.
        /// </summary>
        private static readonly Node[] empty = new Node[0];

        public FileNode(string name, Node parent) : base(name, parent) { }

        public override Node GetFile(string nodeName)
        {
            throw new NotSupportedException("Get");
        }

        public override Node GetFolder(string nodeName)
        {
            throw new NotSupportedException("Get");
        }

        public override Node Get(int index)
        {
            throw new NotSupportedException("Get");
        }

        public override void Add(Node node)
        {
            throw new NotSupportedException("Add");
        }

        public override void Remove(Node node)
        {
            throw new NotSupportedException("Remove");
        }

        public override void RemoveAll()
        {
            throw new NotSupportedException("Remove");
        }

        /// <summary>
        /// A file ends the walk: FolderNode.Traverse calls this for each child file, and nothing
        /// below it is visited.
        /// </summary>
        public override void Traverse(INodeTraverser traverser)
        {
            traverser.OnFile(this);
        }

        public override Node[] Nodes
        {
            get { return empty; }
        }

        public override int NodesCount
        {
            get { return 0; }
        }

        public override bool HasNodes
        {
            get { return false; }
        }

        public override bool IsContainer
        {
            get { return false; }
        }
    }
}
