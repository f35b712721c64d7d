using System;

namespace VALSAFEN.Client.Core.Domain.FileTree
{
    /// <summary>
    /// Walks the nodes of one path ("\a\b\c.txt") from a root: all but the last part are folders,
    /// the last is a file or a folder.
    /// </summary>
    public class TreeNodePath
    {
        public const string delimiter = "\\";

        private static readonly string[] Separator = { delimiter };

        private readonly string[] parts;

        public TreeNodePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            parts = path.Split(Separator, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The node at the path, or null when any part is missing (or the path names the root).
        /// </summary>
        public Node Find(Node root)
        {
            if (root == null)
            {
                throw new ArgumentNullException("root");
            }

            if (parts.Length == 0)
            {
                return null;
            }

            var folder = FindFolder(root, parts.Length - 1);
            if (folder == null)
            {
                return null;
            }

            var last = parts[parts.Length - 1];
            return folder.GetFolder(last) ?? folder.GetFile(last);
        }

        /// <summary>
        /// The deepest node of the path that is in the tree; null when not even the first part is.
        /// </summary>
        public Node FindClosest(Node root)
        {
            if (root == null)
            {
                throw new ArgumentNullException("root");
            }

            var current = root;
            for (var i = 0; i < parts.Length; i++)
            {
                var next = current.GetFolder(parts[i]);
                if (next == null && i == parts.Length - 1)
                {
                    next = current.GetFile(parts[i]);
                }

                if (next == null)
                {
                    break;
                }

                current = next;
            }

            return ReferenceEquals(current, root) ? null : current;
        }

        /// <summary>
        /// Adds the file and every missing folder above it; a file that is already there is
        /// returned as it is.
        /// </summary>
        public Node CreateFile(Node root, INodeFactory factory)
        {
            if (root == null)
            {
                throw new ArgumentNullException("root");
            }

            var folder = CreateFolders(root, factory, parts.Length - 1);
            var last = parts[parts.Length - 1];
            var file = folder.GetFile(last);
            if (file == null)
            {
                file = factory.NewFileNode(last, folder);
                folder.Add(file);
            }

            return file;
        }

        /// <summary>
        /// Adds every missing folder of the path and returns the last one.
        /// </summary>
        public Node CreateFolder(Node root, INodeFactory factory)
        {
            if (root == null)
            {
                throw new ArgumentNullException("root");
            }

            return CreateFolders(root, factory, parts.Length);
        }

        private Node FindFolder(Node root, int count)
        {
            var current = root;
            for (var i = 0; i < count && current != null; i++)
            {
                current = current.GetFolder(parts[i]);
            }

            return current;
        }

        private Node CreateFolders(Node root, INodeFactory factory, int count)
        {
            var current = root;
            for (var i = 0; i < count; i++)
            {
                var next = current.GetFolder(parts[i]);
                if (next == null)
                {
                    next = factory.NewFolderNode(parts[i], current);
                    current.Add(next);
                }

                current = next;
            }

            return current;
        }
    }
}
