/*
 * Represents a folder in the node tree. It requires a non-empty name, checks existence on disk by
 * its path, and reports itself to an enumerator before handing on to the base ContainerNode
 * enumeration. Its size always reads as zero.
 */
using System.Diagnostics;
using DorbeVex.Library.FileSystem;
using CalnoNo.FileSystem;

namespace DorbeVex.Library.Core
{
    [DebuggerDisplay("dir:{Name} [{ChildCount}] [{IsSelected}]")]
    public class Directory : ContainerNode
    {
        /// <summary>
        /// Uses the base class's NullStorage when no storage is given.
        /// </summary>
        public Directory(string name)
            : this(name, NullStorage)
        {
        }

        public Directory(string name, IStorage storage)
            : base(storage)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw InvalidObjectNameException.EmptyName("Directory");
            }

            this.name = name;
        }

        public override bool Exists()
        {
            return System.IO.Directory.Exists(Path);
        }

        public override void EnumerateWith(INodeEnumerator enumerator)
        {
            enumerator.OnDirectory(this);
            base.EnumerateWith(enumerator);
        }

        protected override Node Clone()
        {
            return new Directory(name, storage);
        }

        /// <summary>
        /// The getter always returns 0 and the setter discards its value, so a size assigned to a
        /// directory is never kept.
        /// </summary>
        public override ulong Size
        {
            get
            {
                return 0;
            }
            set { }
        }
    }
}
