/*
 * A temporary directory that keeps a list of its child Temp items. Creating, deleting, renaming
 * and moving it act on the directory. Copy only creates the empty directory, and Temp.Copy then
 * copies each child into it. Cleanup deletes the whole directory tree and disposes every child
 * that is not yet disposed. A shared instance for the system temp path is built on first use and
 * is marked so that Dispose and the finalizer never delete it. File-only operations such as Write,
 * Lock and Modify throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace DorbeVex.ToolBox
{
    [DebuggerDisplay("folder:{Name}, items:{ItemsCount}")]
    public class TempFolder : Temp
    {
        /// <summary>
        /// Built on first read of OSTemp and kept for the life of the process.
        /// </summary>
        private static TempFolder osTemp;
        private readonly List<Temp> items = new List<Temp>();
        /// <summary>
        /// When set, Dispose returns before Cleanup, so the directory and its children stay on
        /// disk.
        /// </summary>
        private bool doNotDispose;

        public TempFolder()
            : this(RandomName())
        {
        }

        public TempFolder(string name)
            : this(name, null)
        {
        }

        public TempFolder(Temp location)
            : this(Temp.RandomName(), location)
        {
        }

        public TempFolder(string name, Temp location)
            : base(name, location)
        {
        }

        public static Temp OSTemp
        {
            get
            {
                if (osTemp == null)
                {
                    // The name is the full system temp path and there is no parent, so Path
                    // resolves to that same directory, and children are combined under it.
                    osTemp = new TempFolder(OSTempPath);
                    osTemp.DoNotDispose();
                }
                return osTemp;
            }
        }

        private void DoNotDispose()
        {
            doNotDispose = true;
            // The finalizer is suppressed as well, so collection never calls Cleanup on the system
            // temp folder.
            GC.SuppressFinalize(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (doNotDispose)
                return;
            base.Dispose(disposing);
        }

        public override int ItemsCount => items.Count;

        public override long Size => 0;

        public override bool IsLocked => false;

        /// <summary>
        /// Returns a snapshot array, so callers cannot change the child list through it.
        /// </summary>
        public override Temp[] Items => items.ToArray();

        public static Temp CreateNew()
        {
            var newTmp = new TempFolder();
            newTmp.Create();
            return newTmp;
        }

        public static Temp CreateNew(string name)
        {
            var newTmp = new TempFolder(name);
            newTmp.Create();
            return newTmp;
        }

        public static Temp CreateNew(Temp location)
        {
            var newTmp = new TempFolder(location);
            newTmp.Create();
            return newTmp;
        }

        public override void Write(byte[] buffer)
        {
            throw new NotSupportedException("Write");
        }

        public override WaitHandle CreateAsync()
        {
            throw new NotSupportedException("CreateAsync");
        }

        public override void Create()
        {
            // Creating a directory that already exists is skipped, so Create may be called more
            // than once.
            if (!Directory.Exists(Path))
                Directory.CreateDirectory(Path);
        }

        protected override void DeleteImp()
        {
            // A missing directory raises an IOException naming the path. Otherwise the directory
            // is removed with all its contents.
            if (!Directory.Exists(Path))
                throw new IOException(string.Format("Folder {0} not found", Path));
            Directory.Delete(Path, true);
        }

        public override void Lock()
        {
            throw new NotSupportedException("Lock");
        }

        public override void Unlock()
        {
            throw new NotSupportedException("Unlock");
        }

        public override void Modify()
        {
            throw new NotSupportedException("TempFolder");
        }

        public override bool Exists()
        {
            return Directory.Exists(this);
        }

        protected override void CopyImp(Temp destination)
        {
            // Only the empty target directory is made here. Temp.Copy then copies each child into
            // the new folder object.
            var newPath = System.IO.Path.Combine(destination, Name);
            if (!Directory.Exists(newPath))
                Directory.CreateDirectory(newPath);
        }

        protected override void Add(Temp temp)
        {
            items.Add(temp);
        }

        protected override void Remove(Temp temp)
        {
            items.Remove(temp);
        }

        protected override Temp Clone()
        {
            // The clone has no children and no location. Temp.Copy fills in both.
            return new TempFolder(name);
        }

        protected override void RenameImp(string newName)
        {
            Directory.Move(Path, location == null ? newName : System.IO.Path.Combine(location, newName));
        }

        protected override void MoveImp(Temp destination)
        {
            Directory.Move(Path, System.IO.Path.Combine(destination, name));
        }

        protected override void Cleanup()
        {
            // The whole tree is removed from disk first. The children are then disposed, and each
            // runs its own Cleanup against paths that may already be gone.
            if (Directory.Exists(this))
                Directory.Delete(this, true);
            foreach (var item in items)
            {
                if (!item.Disposed)
                    item.Dispose();
            }
        }
    }
}
