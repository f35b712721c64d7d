using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace VALSAFEN.Client.Core.Engines.Domain
{
    /// <summary>
    /// Base of the data-unit tree that backup and restore work on: systems, volumes, folders,
    /// files and server databases share a parent link, a path built from the names of their
    /// ancestors, a tri-state check state and the mapping of a network path to a local drive.
    /// </summary>
    public abstract class DataUnit
    {
        private const char Separator = '\\';

        private static readonly char[] Separators = { '\\', '/' };

        protected string name;

        protected DataUnit parent;

        /// <summary>
        /// Tri-state check: true and false for a whole subtree, null when children disagree. Starts
        /// unchecked.
        /// </summary>
        protected bool? isChecked = false;

        // Set while check states are refreshed through the tree, so that recovery folders do not load their files meanwhile.
        protected static bool refreshingCheckState;

        protected readonly object sync = new object();

        private string path;

        private string extension;

        private long size;

        private DateTime modificationTime;

        protected DataUnit(string name)
        {
            this.name = name;
        }

        #region Children

        public abstract bool IsContainer { get; }

        public abstract int ChildCount { get; }

        public abstract DataUnit[] Children(bool onlyContainers = false, string pathFilter = null);

        public abstract DataUnit this[string name] { get; }

        protected abstract void AddChild(DataUnit child);

        protected abstract void RemoveChild(DataUnit child);

        public abstract void Enumerate(IDataUnitEnumerator enumerator);

        public abstract IEnumerable<DataUnit> Enumerate(DataUnitEnumerationExceptionHandler failureHandler = null);

        #endregion Children

        #region Versions

        public abstract DataUnitVersion CurrentVersion { get; set; }

        public abstract DataUnitVersion[] Versions();

        public abstract int VersionsCount { get; }

        /// <summary>
        /// Every version but the newest one (Versions() lists the newest first).
        /// </summary>
        public DataUnitVersion[] OldVersions()
        {
            return Versions().Skip(1).ToArray();
        }

        #endregion Versions

        /// <summary>
        /// Id of the unit's row in the protect or recovery database.
        /// </summary>
        public virtual long ID { get; set; }

        /// <summary>
        /// Hash of the baseline a delta is built on (set on delta files); sent on protect as the baseline file hash.
        /// </summary>
        public string HashId { get; set; }

        public string Name => name;

        public DataUnit Parent() => parent;

        /// <summary>
        /// The extension without dot ("a.txt" gives "txt"); cached until a rename.
        /// </summary>
        public string Extension
        {
            get
            {
                if (extension == null)
                {
                    extension = string.IsNullOrEmpty(name)
                        ? string.Empty
                        : global::System.IO.Path.GetExtension(name).TrimStart('.');
                }

                return extension;
            }
        }

        public virtual long Size
        {
            get => size;
            set => size = value;
        }

        /// <summary>
        /// Units that read their size from disk report an unreadable size as 0 and set this flag.
        /// </summary>
        public bool SizeIsUnknown { get; protected set; }

        public virtual bool TryGetSize(out long size)
        {
            size = Size;
            return true;
        }

        public virtual DateTime ModificationTime
        {
            get => modificationTime;
            set => modificationTime = value;
        }

        public virtual DateTime ModificationTimeUtc()
        {
            return ModificationTime.ToUniversalTime();
        }

        public virtual BackupOption BackupOption { get; set; }

        public Fingerprint Fingerprint { get; set; }

        /// <summary>
        /// Null while it is not known whether the unit was backed up before.
        /// </summary>
        public bool? IsNew { get; set; }

        public bool IsUnderRetentionPolicy { get; set; }

        public bool IsReparsePoint { get; protected set; }

        public virtual bool CanZip => true;

        /// <summary>
        /// Null or empty lets the uploader name the server file after the unit.
        /// </summary>
        public virtual string ServerFilenameWithoutExtension => null;

        public abstract bool Exists();

        public virtual bool CanOpen()
        {
            return Exists();
        }

        public virtual Stream OpenRead()
        {
            throw new NotSupportedException("OpenRead");
        }

        public virtual void BeginBackup()
        {
        }

        public virtual void EndBackup()
        {
        }

        #region Path

        /// <summary>
        /// A unit with no parent (or under a parent with an empty path, such as Root) returns its
        /// bare name. Otherwise the path is the parent's path and the name joined by a backslash,
        /// built once and cached until a rename or a move clears it.
        /// </summary>
        public string Path()
        {
            if (parent == null)
            {
                return name;
            }

            var cached = path;
            if (cached != null)
            {
                return cached;
            }

            lock (sync)
            {
                return path ?? (path = BuildPath());
            }
        }

        /// <summary>
        /// The same path as Path(), built from the ancestors every time without taking the lock or
        /// touching the cache.
        /// </summary>
        public string PathWeak()
        {
            return parent == null ? name : BuildPath();
        }

        private string BuildPath()
        {
            var builder = new StringBuilder();
            var parentPath = parent.PathWeak();
            if (!string.IsNullOrEmpty(parentPath))
            {
                builder.Append(parentPath);
                if (parentPath[parentPath.Length - 1] != Separator)
                {
                    builder.Append(Separator);
                }
            }

            builder.Append(name);
            return builder.ToString();
        }

        /// <summary>
        /// The path under which the unit is protected; stand-in units (snapshot copies, cache
        /// files, links) answer with their original's.
        /// </summary>
        public virtual string ProtectPath()
        {
            return Path();
        }

        /// <summary>
        /// This path with the ancestor's path cut off: "PC\C:\Docs\a.txt" relative to "PC" gives
        /// "C:\Docs\a.txt"; relative to itself it is empty.
        /// </summary>
        public string PathRelative(DataUnit ancestor)
        {
            if (ancestor == null)
            {
                throw new ArgumentNullException(nameof(ancestor));
            }

            if (ReferenceEquals(ancestor, this))
            {
                return string.Empty;
            }

            if (!Roots().Contains(ancestor))
            {
                throw new ArgumentException(string.Format("[{0}] is not root of [{1}]", ancestor.Path(), Path()), nameof(ancestor));
            }

            return Path().Remove(0, (ancestor.Path() ?? string.Empty).Length).TrimStart(Separators);
        }

        /// <summary>
        /// The top of the tree; a unit with no parent is its own root.
        /// </summary>
        public DataUnit Root()
        {
            var current = this;
            while (current.parent != null)
            {
                current = current.parent;
            }

            return current;
        }

        /// <summary>
        /// The ancestor just below the top of the tree (the system under Root), this unit itself
        /// when it is that one, and null for the top itself.
        /// </summary>
        public DataUnit RootRoot()
        {
            if (parent == null)
            {
                return null;
            }

            var current = this;
            while (current.parent.parent != null)
            {
                current = current.parent;
            }

            return current;
        }

        /// <summary>
        /// The ancestors, from the parent up to the top.
        /// </summary>
        public IEnumerable<DataUnit> Roots()
        {
            for (var current = parent; current != null; current = current.parent)
            {
                yield return current;
            }
        }

        /// <summary>
        /// Finds a unit below this one by a path that starts with this unit's name, such as
        /// "PC\C:\Docs\a.txt" asked of "PC"; '/' separates as well. Null when any part is missing.
        /// </summary>
        public DataUnit FindRelativelyToMe(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
            {
                return null;
            }

            var parts = relativePath.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || !string.Equals(parts[0], name, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var current = this;
            for (var i = 1; i < parts.Length && current != null; i++)
            {
                current = current[parts[i]];
            }

            return current;
        }

        private void RefreshPath()
        {
            path = null;
            extension = null;
            if (ChildCount == 0)
            {
                return;
            }

            foreach (var child in Children())
            {
                child.RefreshPath();
            }
        }

        #endregion Path

        #region Mapping

        public string MappedLocalRoot { get; private set; }

        public string MappedRemoteRoot { get; private set; }

        public bool IsMapped => MappedLocalRoot != null;

        /// <summary>
        /// Marks the unit as lying on a network share that is mapped to a local drive: remoteRoot
        /// ("\\server\share") is seen locally as localRoot ("Z:").
        /// </summary>
        public void MapTo(string localRoot, string remoteRoot)
        {
            MappedLocalRoot = localRoot;
            MappedRemoteRoot = remoteRoot;
        }

        /// <summary>
        /// The protect path with the mapped share replaced by its local drive
        /// ("\\server\share\a.txt" mapped to "Z:" gives "Z:\a.txt"); the protect path itself when
        /// the unit is not mapped or does not lie under the share.
        /// </summary>
        public string GetMappedPathOrProtectedPath()
        {
            var protectPath = ProtectPath();
            if (!IsMapped || string.IsNullOrEmpty(MappedRemoteRoot) || protectPath == null ||
                !protectPath.StartsWith(MappedRemoteRoot, StringComparison.OrdinalIgnoreCase))
            {
                return protectPath;
            }

            return MappedLocalRoot.TrimEnd(Separators) + Separator + protectPath.Substring(MappedRemoteRoot.Length).TrimStart(Separators);
        }

        #endregion Mapping

        #region Structure

        public virtual DataUnit Add(DataUnit child)
        {
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }

            AddChild(child);
            child.parent = this;
            child.RefreshPath();
            return child;
        }

        public virtual void Remove(DataUnit child)
        {
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }

            RemoveChild(child);
            child.parent = null;
            child.RefreshPath();
        }

        /// <summary>
        /// Deletes the children first, then takes the unit out of its parent.
        /// </summary>
        public virtual void Delete()
        {
            foreach (var child in Children())
            {
                child.Delete();
            }

            parent?.Remove(this);
        }

        public virtual void Rename(string newName)
        {
            if (string.IsNullOrEmpty(newName))
            {
                throw new ArgumentException("newName");
            }

            if (parent == null)
            {
                name = newName;
            }
            else
            {
                // Children are keyed by name in the parent, so the unit is taken out under the old
                // key and put back under the new one.
                var oldParent = parent;
                oldParent.RemoveChild(this);
                name = newName;
                oldParent.AddChild(this);
            }

            RefreshPath();
        }

        #endregion Structure

        #region Check state

        public bool? IsChecked
        {
            get => isChecked;
            set
            {
                // Setting null stores true, so a caller can never force the mixed state; mixed only
                // arises from children disagreeing.
                if (isChecked == value)
                {
                    return;
                }

                isChecked = value ?? true;
                RefreshToTop();
                RefreshToBottom();
            }
        }

        private void RefreshToTop()
        {
            var selected = isChecked;
            for (var current = parent; current != null; current = current.parent)
            {
                if (current.isChecked == selected)
                {
                    return;
                }

                if (selected == null)
                {
                    current.isChecked = null;
                }
                else if (current.ChildCount > 0)
                {
                    // Every child with the same value gives the parent that value, else mixed.
                    var sel = selected;
                    current.isChecked = current.Children().All(child => child.isChecked == sel) ? selected : null;
                }

                selected = current.isChecked;
            }
        }

        private void RefreshToBottom()
        {
            if (ChildCount == 0)
            {
                return;
            }

            foreach (var child in Children())
            {
                if (child.isChecked != isChecked)
                {
                    child.isChecked = isChecked;
                    child.RefreshToBottom();
                }
            }
        }

        #endregion Check state

        public override string ToString()
        {
            return Path();
        }
    }
}
