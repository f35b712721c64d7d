using System;

namespace DorbeVex.Client.Library.Core.FileTree
{
    /// <summary>
    /// A tree item representing a file: it holds no subitems.
    /// </summary>
    internal class FiletreeFileItem : FiletreeItem
    {
        public FiletreeFileItem(string name, FiletreeItem parent)
            : base(name, parent)
        {}

        public override FiletreeItem Get(string itemName)
        {
            return null;
        }

        public override void Add(FiletreeItem item)
        {
            throw new InvalidOperationException(string.Format("{0}: a file holds no items.", Path));
        }

        public override void Traverse(IFiletreeVisitor visitor)
        {
            visitor.OnFile(this);
        }

        public override FiletreeItem[] Items { get { return null; } }

        public override bool HasItems { get { return false; } }
    }
}
