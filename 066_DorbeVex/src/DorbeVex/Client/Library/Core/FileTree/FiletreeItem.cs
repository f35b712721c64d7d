using System;
using System.Text;

namespace DorbeVex.Client.Library.Core.FileTree
{
    /// <summary>
    /// A filetree item is a directory or a file.
    /// </summary>
    public abstract class FiletreeItem
    {
        private readonly string _name;
        private readonly FiletreeItem _parent;

        public FiletreeItem(string name, FiletreeItem parent)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");

            _name = name;
            _parent = parent;
        }

        /// <summary>
        /// Creates a folder tree item.
        /// </summary>
        /// <param name="name">name of the item</param>
        /// <param name="parent">its parent folder or null if it is a root</param>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is null or empty</exception>
        /// <returns>a filetree folder item</returns>
        public static FiletreeItem NewFolderItem(string name, FiletreeItem parent)
        {
            return new FiletreeFolderItem(name, parent);
        }

        /// <summary>
        /// Creates a file tree item.
        /// </summary>
        /// <param name="name">name of the item</param>
        /// <param name="parent">its parent folder or null if it is a root</param>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is null or empty</exception>
        /// <returns>a filetree file item</returns>
        public static FiletreeItem NewFileItem(string name, FiletreeItem parent)
        {
            return new FiletreeFileItem(name, parent);
        }

        /// <summary>
        /// Retrieves a subitem by item name.
        /// </summary>
        /// <param name="itemName">name of the subitem</param>
        /// <returns>tree item of the matching name or null</returns>
        public abstract FiletreeItem Get(string itemName);

        /// <summary>
        /// Adds a subitem to this item.
        /// </summary>
        /// <param name="item">an item instance</param>
        public abstract void Add(FiletreeItem item);

        /// <summary>
        /// Traverses the hierarchy invoking visitor callbacks
        /// </summary>
        /// <param name="visitor">the object to handle with method callbacks</param>
        public abstract void Traverse(IFiletreeVisitor visitor);

        private StringBuilder SetPath(StringBuilder builder)
        {
            if (_parent == null) return builder;

            return _parent.SetPath(builder).Append(
                _parent._parent == null 
                ? _name 
                // put separator only after non root elements
                : string.Format("{0}", _name));
        }

        /// <summary>
        /// Gets subitems.
        /// </summary>
        public abstract FiletreeItem[] Items { get; }

        /// <summary>
        /// Gets path.
        /// </summary>
        public string Path { get { return SetPath(new StringBuilder()).ToString(); } }

        /// <summary>
        /// Gets name.
        /// </summary>
        public string Name { get { return _name; } }

        public abstract bool HasItems { get; }
    }
}
