/*
 * Base for folder nodes: the public Get, GetFile, GetFolder, Add and Remove check their arguments
 * and pass storage work to abstract members, which subclasses back with a dictionary or a sorted
 * list. Traverse walks the subtree depth-first and reports each folder before its contents.
 */
using System;

namespace VALSAFEN.Client.Core.Domain.FileTree
{
    public abstract class FolderNode : Node
    {
        protected FolderNode(string name, Node parent)
            : base(name, parent)
        {
        }

        public override Node GetFile(string nodeName)
        {
            return GetFileByName(nodeName);
        }

        protected abstract Node GetByIndex(int index);

        protected abstract Node GetFileByName(string nodeName);

        public override Node GetFolder(string nodeName)
        {
            return GetFolderByName(nodeName);
        }

        protected abstract Node GetFolderByName(string nodeName);

        public override Node Get(int index)
        {
            return GetByIndex(index);
        }

        public override void Add(Node node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            AddNode(node);
        }

        protected abstract void AddNode(Node node);

        public override void Remove(Node node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            // This is an identity check on the parent link. A node with the same name from another
            // folder is rejected here, rather than removing this folder's own child under that
            // key.
            if (!ReferenceEquals(node.parent, this))
            {
                throw new ArgumentException(string.Format("Cannot remove node [{0}]. It doesn't belong to [{1}].", node.Name, this.Name));
            }
            RemoveNode(node);
            // The parent link is cleared only after RemoveNode returns, so a removal that throws
            // leaves the node still linked.
            node.parent = null;
        }

        protected abstract void RemoveNode(Node node);

        public override void Traverse(INodeTraverser traverser)
        {
            traverser.OnFolder(this);

            if (!HasNodes)
                return;

            foreach (var node in Nodes)
            {
                node.Traverse(traverser);
            }
        }

        public override bool IsContainer
        {
            get { return true; }
        }

        public override void RemoveAll()
        {
            // Both shown subclasses return an array copy from Nodes, so Delete changing this
            // folder's children does not disturb the loop.
            foreach (var node in this.Nodes)
            {
                node.Delete();
            }
        }
    }
}
