/*
 * A folder node in the in-memory tree; its name must be non-empty, and storage defaults to
 * NullStorage.
 */
using System;
using System.Diagnostics;
using System.IO;
using DorbeVex.Client.Library.Core;
using DorbeVex.Library.FileSystem;

namespace DorbeVex.Library.Core
{
    [DebuggerDisplay("dir:{Name} [{ChildCount}] [{IsChecked}]")]
    public class Directory : ContainerNode
    {
        public Directory(string name)
            : this(name, NullStorage) { }

        public Directory(string name, IStorage storage)
            : base(storage)
        {
            if (String.IsNullOrEmpty(name))
                throw InvalidObjectNameException.EmptyName("Directory");

            this.name = name;
        }


        public override bool Exists()
        {
            // Checks the real disk at Path, not the in-memory tree.
            return global::System.IO.Directory.Exists(Path);
        }

        public override void EnumerateWith(INodeEnumerator enumerator)
        {
            // The directory is reported before the base class enumeration runs, so a visitor sees
            // a folder ahead of whatever that enumeration reports.
            enumerator.OnDirectory(this);
            base.EnumerateWith(enumerator);
        }

        protected override Node Clone()
        {
            return new Directory(name, storage);
        }

        /// <summary>
        /// Folders count as zero bytes, and assigned values are discarded.
        /// </summary>
        public override ulong Size
        {
            get { return 0; }
            set { }
        }
    }
}
