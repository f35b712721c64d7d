/*
 * A node of a path tree in which each segment is a FilesetItem with a name, a parent link, a
 * tri-state NBool State and file and live-protect flags. Child nodes sit in a case-insensitive
 * dictionary that is created on the first New. The node with no Parent acts as the root: it adds
 * nothing to Path and is never collected. HasAnyInclusions, HasAnyExclusions and the Get…
 * collectors recurse over descendants. EnumerateSubItems and ShowInternalTree walk them with an
 * explicit stack. RemoveAll, Remove and CutOffTails prune branches.
 */
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace VALSAFEN.Client.Core.Engines.Backup.FileSet
{
    public class FilesetItem
    {
        /// <summary>
        /// Stays null until New adds the first child, and RemoveAll sets it back to null.
        /// </summary>
        private Dictionary<string, FilesetItem> _entries;

        public FilesetItem(string name, FilesetItem parent)
        {
            Guard.AgainstNullOrEmpty(name, nameof(name));

            this.Name = name;
            this.Parent = parent;
        }

        /// <summary>
        /// Null for the root, and also for a node that RemoveAll has detached from its former
        /// parent.
        /// </summary>
        public FilesetItem Parent { get; private set; }

        public bool IsFile { get; set; }

        public bool HasAnyExclusions()
        {
            // Looks only at descendants, never at this node's own State. A node excluded itself
            // but with no excluded descendant returns false.
            return _entries != null && _entries.Values.Any(fe => fe.State == NBool.False || fe.HasAnyExclusions());
        }

        public bool HasAnyInclusions()
        {
            return _entries != null && _entries.Values.Any(fe => fe.State == NBool.True || fe.HasAnyInclusions());
        }

        public bool IsEmpty => !_entries.AnySafe();

        public bool IsChecked => NBool.True == State;

        public NBool State { get; set; }
        
        public bool IsLiveProtected { get; set; }

        public string Path => BuildPath(new StringBuilder()).ToString();

        public string Name { get; }

        /// <summary>
        /// Returns a boolean value indicating whether an item under Live protect folder. 
        /// </summary>
        public bool IsUnderLiveProtectedFolder
        {
            // Walks strict ancestors only, up to and including the root, so this node's own
            // IsLiveProtected is not considered.
            get
            {
                FilesetItem parent = this;
                while ((parent = parent.Parent) != null)
                {
                    if (parent.IsLiveProtected)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private StringBuilder BuildPath(StringBuilder sb)
        {
            if (this.Parent == null)
            {
                return sb;
            }

            // The root contributes nothing, a child of the root contributes its bare name, and
            // deeper nodes add a separator before their name. For example, root→"C:"→"Users" gives
            // "C:\Users" on Windows, and a first node named "/home" on Unix keeps its slash.
            return this.Parent.BuildPath(sb).Append(Parent.Parent == null ? Name : $"{System.IO.Path.DirectorySeparatorChar}{Name}");
        }

        /// <summary>
        /// Gets subitem entry.
        /// </summary>
        /// <param name="entryName">Entry name.</param>
        /// <returns>Subitem entry. If subitem entry doesn't exist, returns null.</returns>
        public FilesetItem Get(string entryName)
        {
            if (_entries == null)
            {
                return null;
            }
            // Keys are compared ignoring case, so "Docs" finds an entry stored as "docs".
            return _entries.TryGetValue(entryName, out FilesetItem entry) ? entry : null;
        }

        /// <summary>
        /// Adds new subitem entry.
        /// </summary>
        /// <param name="entryName">Entry name.</param>
        /// <returns>New subitem entry</returns>
        public FilesetItem New(string entryName)
        {
            FilesetItem entry = new FilesetItem(entryName, this);
            if (_entries == null)
            {
                _entries = new Dictionary<string, FilesetItem>(10, StringComparer.OrdinalIgnoreCase);
            }
            try
            {
                _entries.Add(entryName, entry);
            }
            catch (ArgumentException)
            {
                // A name that differs only in case from an existing child also ends up here,
                // because the dictionary treats the two names as equal.
                throw new DuplicatedNameException(string.Format(Resources.FilesetItem_New_Duplication_found__Path___0___already_contains_entry_with_name___1__, Path, entryName));
            }
            return entry;
        }

        /// <summary>
        /// Removes all subitems
        /// </summary>
        public void RemoveAll()
        {
            // Clearing each child's Parent means a node that is still referenced elsewhere no
            // longer builds a path through this node or finds it as an ancestor.
            if (_entries != null)
            {
                foreach (FilesetItem item in _entries.Values)
                {
                    item.Parent = null;
                }
                _entries = null;
            }

        }

        /// <summary>
        /// Removes a particular subitem
        /// </summary>
        public void Remove(string entryName)
        {
            if (_entries == null)
            {
                return;
            }
            // Unlike RemoveAll, the removed child keeps its Parent link. CutOffTails relies on
            // this to keep climbing after it removes a node.
            if (_entries.ContainsKey(entryName))
            {
                _entries.Remove(entryName);
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates, in the depth-first order, over all elements in tree consisting of this element and all elements below it
        /// </summary>
        public IEnumerable<FilesetItem> EnumerateSubItems()
        {
            // Pre-order, starting with this node itself. Children are pushed in dictionary order,
            // so siblings come out in reverse of that order.
            Stack<FilesetItem> subItems = new Stack<FilesetItem>();

            subItems.Push(this);
            while (subItems.Any())
            {
                FilesetItem current = subItems.Pop();
                yield return current;
                if (current._entries.AnySafe())
                {
                    foreach (FilesetItem item in current._entries.Values)
                    {
                        subItems.Push(item);
                    }
                }
            }
        }

        /// <summary>
        /// Returns all paths of this entry where it's state is the same as passed parameter.
        /// </summary>
        public IReadOnlyCollection<string> GetAllPaths(NBool withState)
        {
            List<FilesetItem> files = new List<FilesetItem>();
            // Collect adds this node too, unless it is the root.
            Collect(files, withState);
            return files.ConvertAll(i => i.Path); 
        }

        /// <summary>
        /// Returns all folders of this entry where it's state is the same as passed parameter. 
        /// </summary>
        public IReadOnlyCollection<string> GetFolders(NBool withState)
        {
            List<FilesetItem> files = new List<FilesetItem>();
            Collect(files, withState);
            return files.Where(i => !i.IsFile).ToList().ConvertAll(i => i.Path);
        }

        /// <summary>
        /// Returns all files of this entry where it's state is the same as passed parameter. 
        /// </summary>
        public IReadOnlyCollection<string> GetFiles(NBool withState)
        {
            List<FilesetItem> files = new List<FilesetItem>();
            Collect(files, withState);
            return files.Where(i => i.IsFile).ToList().ConvertAll(i => i.Path);
        }

        private void Collect(List<FilesetItem> items, NBool nBool)
        {
            // The Parent check keeps the root out of every result, whatever its State.
            if (this.Parent != null && State == nBool)
            {
                items.Add(this);
            }
            if (_entries != null)
            {
                foreach (FilesetItem entry in _entries.Values)
                {
                    entry.Collect(items, nBool);
                }
            }
        }

        /// <summary>
        /// Starting from this node, removes each stateless node that has no stated descendants and
        /// climbs while nodes stay stateless. It stops at the first node that has a state and never
        /// removes the root. For example, root→C:(Null)→a(Null) called on a removes a, then C:,
        /// then stops at the root.
        /// </summary>
        public void CutOffTails()
        {
            FilesetItem entry = this;
            while (entry.State == NBool.Null)
            {
                if (!entry.HasAnyInclusions() && !entry.HasAnyExclusions())
                {
                   entry.Parent?.Remove(entry.Name);  
                }
                entry = entry.Parent;
                // Checking entry.Parent here stops before the root is ever examined as a candidate
                // for removal.
                if (entry == null || entry.Parent == null)
                {
                    break;
                }
            }
        }

        public override string ToString()
        {
            // Null shows as "?", True as "+" and False as "-", matching the include and exclude
            // meaning that Fileset gives these states.
            string s2 = State == NBool.Null ? " ? " : State == NBool.True ? " + " : " - ";
            string s3 = IsFile ? "File  " : "Folder";
            string s4 = IsLiveProtected ? "[Live]" : "      ";
            return "[" + s2 + "] [" + s3 + "] " + s4 + " " + Path;
        }

        public string ShowInternalTree()
        {
            StringBuilder sb = new StringBuilder();
            Stack<FilesetItem> entries = new Stack<FilesetItem>();
            entries.Push(this);
            while (entries.Any())
            {
                FilesetItem entry = entries.Pop();
                // The indent is two spaces per ancestor, so children of the root start at two
                // spaces.
                int tabNumber = 0;
                FilesetItem parent = entry;
                while ((parent = parent.Parent) != null)
                {
                    tabNumber++;
                }
                sb.AppendLine(string.Format("{0}{1}", new string(' ', tabNumber * 2), entry));
                if (entry._entries.AnySafe())
                {
                    foreach (FilesetItem item in entry._entries.Values)
                    {
                        entries.Push(item);
                    }
                }
            }
            return sb.ToString();
        }
    }
}
