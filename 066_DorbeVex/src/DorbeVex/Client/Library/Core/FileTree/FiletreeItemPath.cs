using System;
using System.IO;
using DorbeVex.Client.Library.Exceptions;

namespace DorbeVex.Client.Library.Core.FileTree
{
    /// <summary>
    /// Traverses the filetree items of the specified <see cref="Path"/>.
    /// </summary>
    internal class FiletreeItemPath
    {
        private static readonly char[] Separator = new[] { Path.DirectorySeparatorChar };

        private readonly string[] _paths;
        private readonly int _lastItemIndex;

        public FiletreeItemPath(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException("path");

            _paths = path.Split(Separator, StringSplitOptions.RemoveEmptyEntries);
            if (_paths.Length > 0 && path.StartsWith(@"\", StringComparison.Ordinal)) _paths[0] = @"\" + _paths [0];
            _lastItemIndex = _paths.Length - 1;
        }

        /// <summary>
        /// Finds filetree item located by the current path.
        /// </summary>
        /// <param name="root">a root item</param>
        /// <exception cref="ArgumentNullException"><paramref name="root"/> </exception>
        public FiletreeItem Find(FiletreeItem root)
        {
            if (root == null) throw new ArgumentNullException ("root");

            var found = GetItem(root, -1, _lastItemIndex + 1);
            return ReferenceEquals(found, root) ? null : found; // not found
        }

        private FiletreeItem GetItem(FiletreeItem target, int currentPathIndex, int totalPath)
        {
            if (++currentPathIndex == totalPath || target == null) return target;

            var subItem = target.Get(_paths[currentPathIndex]);
            return subItem != null ? GetItem(subItem, currentPathIndex, totalPath) : null;
        }

        /// <summary>
        /// Finds the last item located by the current path.
        /// </summary>
        /// <param name="root">a root item</param>
        /// <exception cref="ArgumentNullException"><paramref name="root"/> </exception>
        public FiletreeItem FindLast(FiletreeItem root)
        {
            if (root == null) throw new ArgumentNullException ("root");

            var found = FindItem(root, -1, _lastItemIndex + 1);
            return ReferenceEquals(found, root) ? null : found; // not found
        }

        private FiletreeItem FindItem(FiletreeItem target, int currentPathIndex, int totalPath)
        {
            if (++currentPathIndex == totalPath || target == null) return target;

            var subItem = target.Get(_paths[currentPathIndex]);
            return subItem != null ? FindItem(subItem, currentPathIndex, totalPath) : target;
        }

        /// <summary>
        /// Creates a file filetree item.
        /// </summary>
        /// <param name="root">root folder item</param>
        /// <exception cref="ArgumentNullException"><paramref name="root"/> </exception>
        /// <exception cref="DuplicatedNameException"> name already exists</exception>
        /// <returns>a file item</returns>
        public FiletreeItem CreateFile(FiletreeItem root)
        {
            if (root == null) throw new ArgumentNullException("root");
            
            return AddItemFile(root, -1, _lastItemIndex + 1);
        }

        private FiletreeItem AddItemFile(FiletreeItem target, int currentPathIndex, int totalPath)
        {
            if (++currentPathIndex == totalPath) return target;

            // item exists already
            var subItem = target.Get(_paths[currentPathIndex]);
            if (subItem == null) {
                subItem = currentPathIndex + 1 == totalPath
                          ? FiletreeItem.NewFileItem(_paths[currentPathIndex], target)
                          : FiletreeItem.NewFolderItem(_paths[currentPathIndex], target);
                target.Add(subItem);
            }
            return AddItemFile(subItem, currentPathIndex, totalPath);
        }

        /// <summary>
        /// Creates a folder filetree item.
        /// </summary>
        /// <param name="root">root folder item</param>
        /// <exception cref="ArgumentNullException"><paramref name="root"/> </exception>
        /// <exception cref="DuplicatedNameException"> name already exists</exception>
        /// <returns>the last folder item added</returns>
        public FiletreeItem CreateFolder(FiletreeItem root)
        {
            if (root == null) throw new ArgumentNullException("root");
            
            return AddItemFolder(root, -1, _lastItemIndex + 1);
        }

        private FiletreeItem AddItemFolder(FiletreeItem target, int currentPathIndex, int totalPath)
        {
            if (++currentPathIndex == totalPath) return target;

            // item exists already
            var subItem = target.Get(_paths[currentPathIndex]);
            if (subItem == null) {
                subItem = FiletreeItem.NewFolderItem(_paths[currentPathIndex], target);
                target.Add(subItem);
            }
            return AddItemFolder(subItem, currentPathIndex, totalPath);
        }
    }
}
