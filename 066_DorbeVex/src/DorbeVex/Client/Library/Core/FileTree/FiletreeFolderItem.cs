using System;
using System.Collections.Generic;
using System.Linq;
using DorbeVex.Client.Library.Exceptions;

namespace DorbeVex.Client.Library.Core.FileTree
{
    /// <summary>
    /// A tree item representing a folder.
    /// </summary>
    internal class FiletreeFolderItem : FiletreeItem
    {
        private readonly Dictionary<string, FiletreeItem> _subitems = new Dictionary<string, FiletreeItem>(10, StringComparer.OrdinalIgnoreCase);

        public FiletreeFolderItem(string name, FiletreeItem parent)
            : base(name, parent)
        {}

        /// <summary>
        /// Retrieves a subitem by item name.
        /// </summary>
        /// <param name="itemName">name of the subitem</param>
        /// <returns>tree item of the matching name or null</returns>
        public override FiletreeItem Get(string itemName)
        {
            FiletreeItem result;
            return _subitems.TryGetValue(itemName, out result) ? result : null;
        }

        /// <summary>
        /// Adds a subitem. Precondition: <paramref name="item"/> must not be null. Postcondition: throws <see cref="DuplicatedNameException"/> if an item with <see cref="FiletreeItem.Name"/> already exists. 
        /// </summary>
        /// <param name="item">an item instance</param>
        /// <exception cref="ArgumentNullException"><paramref name="item"/> </exception>
        /// <exception cref="DuplicatedNameException"> name already exists</exception>
        public override void Add(FiletreeItem item)
        {
            if (item == null) throw new ArgumentNullException("item");
            try
            {
                _subitems.Add(item.Name, item);
            }
            catch (ArgumentException)
            {
                throw new DuplicatedNameException(string.Format("{0}: Foldername {1} already exists.", Path, item.Name));
            }
        }

        /// <summary>
        /// Traverses the filetree accepting a visitor.
        /// </summary>
        /// <param name="visitor">the visitor</param>
        public override void Traverse(IFiletreeVisitor visitor)
        {
            visitor.OnFolder(this);
            if (!HasItems) return;

            foreach (var item in Items) {
                item.Traverse(visitor);
            }
        }

        /// <summary>
        /// Gets subitems.
        /// </summary>
        public override FiletreeItem[] Items { get { return _subitems.Values.ToArray(); } }

        public override bool HasItems { get { return _subitems.Count > 0; } }
    }
}
