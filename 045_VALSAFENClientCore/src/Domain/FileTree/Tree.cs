/*
 * Virtual file tree built from a node factory. The constructor makes a root folder named by the
 * path delimiter with no parent, and each add, find and remove parses its path with TreeNodePath
 * and works from that root. Without a factory, files become FileNode and folders become
 * FolderDictNode.
 */
using System;

namespace VALSAFEN.Client.Core.Domain.FileTree
{
    /// <summary>
    /// Class represents the virtual file system tree. 
    /// Files and folders can be added and removed through this tree.
    /// </summary>
    public class Tree
    {
        private readonly INodeFactory factory;

        private readonly Node root;

        /// <summary>
        /// A null factory falls back to DefaultNodeFactory. The root is created through the same
        /// factory, so custom folder types apply to it too.
        /// </summary>
        public Tree(INodeFactory factory = null)
        {
            this.factory = factory ?? new DefaultNodeFactory();
            this.root = this.factory.NewFolderNode(TreeNodePath.delimiter, null);
        }

        public static string PathSeparator
        {
            get { return TreeNodePath.delimiter; }
        }

        public Node AddFile(string file)
        {
            // Empty strings are rejected along with null, and both raise ArgumentNullException.
            if (string.IsNullOrEmpty(file))
            {
                throw new ArgumentNullException("file");
            }
            return new TreeNodePath(file).CreateFile(this.root, this.factory);
        }

        public Node AddFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                throw new ArgumentNullException("folder");
            }
            return new TreeNodePath(folder).CreateFolder(this.root, this.factory);
        }

        public bool Remove(string path)
        {
            // A missing path returns false instead of throwing, while a found node is passed to
            // Delete.
            var node = Find(path);
            if (node == null)
            {
                return false;
            }
            node.Delete();
            return true;
        }

        public Node Find(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }
            return new TreeNodePath(path).Find(this.root);
        }

        public Node FindClosest(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }
            return new TreeNodePath(path).FindClosest(this.root);
        }

        public Node Root
        {
            get { return this.root; }
        }

        /// <summary>
        /// Used only when the constructor gets no factory. Its folders are FolderDictNode, so
        /// Get(index) on them throws.
        /// </summary>
        private class DefaultNodeFactory : INodeFactory
        {
            public Node NewFileNode(string name, Node parent)
            {
                return new FileNode(name, parent);
            }

            public Node NewFolderNode(string name, Node parent)
            {
                return new FolderDictNode(name, parent);
            }
        }
    }
}
