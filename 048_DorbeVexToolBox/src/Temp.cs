/*
 * Abstract base for temporary files and folders that form a tree. Each item knows its name and its
 * parent location, and parents track their children through Add and Remove. The full path is built
 * from the parent's path and cached, so Rename and Move clear the cache for the whole subtree. The
 * public operations check their arguments, update the parent bookkeeping and call an abstract
 * ...Imp method for the disk work, undoing the bookkeeping if that call throws. Dispose and the
 * finalizer both run the subclass's Cleanup once.
 */
using System;
using System.IO;
using System.Threading;

namespace DorbeVex.ToolBox
{
    public abstract class Temp : IDisposable
    {
        public const int KB = 1024;
        public const int MB = 1024*KB;
        /// <summary>
        /// The product fits in int, since 1024*1024*1024 is 1073741824, and it is then widened to
        /// long.
        /// </summary>
        public const long GB = 1024*1024*1024;
        private bool disposed;
        protected string name;
        private string path;
        /// <summary>
        /// The parent folder, or null for an item that lives by its own full or relative name.
        /// </summary>
        protected Temp location;

        protected Temp(Temp location)
            : this(RandomName(), location)
        {
        }

        protected Temp(string name)
            : this(name, null)
        {
        }

        protected Temp(string name, Temp location)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            this.name = name;
            this.location = location;
            // Registering with the parent happens in the constructor, so a parent that cannot hold
            // children, such as a file, makes construction throw.
            if (location != null)
                location.Add(this);
        }

        public static string OSTempPath => System.IO.Path.GetTempPath();

        public static string JunkPath()
        {
            return JunkPath(OSTempPath);
        }

        public static string JunkPath(string root)
        {
            return System.IO.Path.Combine(root, RandomName());
        }

        public string Path
        {
            get
            {
                // Without a parent, the name is resolved against the current directory, or kept as
                // is if it is already absolute. With a parent, the parent converts implicitly to
                // its own Path and the name is appended. The result is cached until Rename, Move
                // or Copy clears it.
                return path ??
                       (path = location == null ? System.IO.Path.GetFullPath(name) : System.IO.Path.Combine(location, name));
            }
        }

        public Temp Location => location;
        public string Name => name;
        public bool Disposed => disposed;

        public abstract Temp[] Items { get; }
        public abstract int ItemsCount { get; }
        public abstract long Size { get; }
        public abstract bool IsLocked { get; }

        public static string RandomName()
        {
            return string.Format("sostemp_{0}", Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// The disk item is removed first. The parent only forgets this item if that succeeds. The
        /// object is not marked disposed.
        /// </summary>
        public void Delete()
        {
            DeleteImp();
            if (location != null)
                location.Remove(this);
            location = null;
        }

        protected abstract void Cleanup();
        protected abstract void DeleteImp();

        public void Rename()
        {
            Rename(RandomName());
        }

        public void Rename(string newName)
        {
            if (string.IsNullOrEmpty(newName))
                throw new ArgumentNullException("newName");
            RenameImp(newName);
            name = newName;
            path = null;
            // Children cache paths built from the old name, so the whole subtree must drop its
            // cached paths.
            if (ItemsCount > 0)
                Array.ForEach(Items, item => item.ResetPath());
        }

        public void Move(Temp destination)
        {
            if (destination == null)
                throw new ArgumentNullException("destination");
            if (destination == this)
                throw new ArgumentException("can't move inside myself");

            // The destination registers the item before the disk move. A destination that refuses
            // children throws here, before anything on disk changes. If the disk move fails, the
            // registration is undone.
            destination.Add(this);
            try
            {
                MoveImp(destination);
            }
            catch
            {
                destination.Remove(this);
                throw;
            }

            // The old parent is only updated after the move has succeeded. Clearing the cached
            // paths then makes this item and its children resolve under the destination.
            if (location != null)
                location.Remove(this);
            location = destination;
            path = null;
            if (ItemsCount > 0)
                Array.ForEach(Items, item => item.ResetPath());
        }

        /// <summary>
        /// Recursively clears cached paths so the next Path read is rebuilt from the current names
        /// and parents.
        /// </summary>
        private void ResetPath()
        {
            path = null;
            if (ItemsCount > 0)
                Array.ForEach(Items, item => item.ResetPath());
        }

        public Temp Copy(Temp destination)
        {
            if (destination == null)
                throw new ArgumentNullException("destination");
            // An item without a parent compares against an empty string, so only copying into its
            // own current folder is rejected, and case is ignored.
            var currentPath = location != null ? location.Path : string.Empty;
            if (destination.Path.Equals(currentPath, StringComparison.InvariantCultureIgnoreCase))
                throw new ArgumentException("can't copy to same destination where Temp located");

            // The clone has the same name and no parent. It is registered with the destination
            // before the disk copy and unregistered again if the copy throws.
            var newTemp = Clone();
            destination.Add(newTemp);
            newTemp.location = destination;
            try
            {
                CopyImp(destination);
            }
            catch
            {
                destination.Remove(newTemp);
                newTemp.location = null;
                throw;
            }

            // The copy's path is cleared after the disk copy, so it is rebuilt under the
            // destination. Children are then copied one by one into the new item, recursing
            // through the tree.
            newTemp.path = null;
            if (ItemsCount > 0)
            {
                foreach (var item in Items)
                    item.Copy(newTemp);
            }

            return newTemp;
        }

        protected abstract void RenameImp(string newName);
        protected abstract void MoveImp(Temp destination);

        protected abstract void CopyImp(Temp destination);

        protected abstract void Add(Temp temp);
        protected abstract void Remove(Temp temp);

        public abstract void Lock();

        public abstract void Unlock();

        public abstract bool Exists();

        public abstract void Modify();

        public abstract void Write(byte[] buffer);

        public abstract WaitHandle CreateAsync();

        public abstract void Create();

        protected abstract Temp Clone();

        public override string ToString()
        {
            return Path;
        }

        public static implicit operator string(Temp temp)
        {
            return temp.Path;
        }

        /// <summary>
        /// The finalizer also runs Cleanup, so undisposed items still try to remove their disk
        /// state.
        /// </summary>
        ~Temp()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes Cleanup run at most once, whether it comes from Dispose or the
            // finalizer.
            if (disposed)
                return;
            Cleanup();
            disposed = true;
        }
    }
}
