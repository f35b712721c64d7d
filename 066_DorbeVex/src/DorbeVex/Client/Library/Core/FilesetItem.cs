/*
 * Node in a tree of path segments, holding a tri-state check value, a lazily created
 * case-insensitive child map and a parent link used to rebuild the full path. Changing the check
 * state drops all children, and new children copy their parent's state. GetPaths collects the
 * topmost non-root nodes in a requested state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DorbeVex.Client.Library.Core
{
    public class FilesetItem
    {
        private FilesetItem parent;

        private readonly string entryName;
        private Dictionary<string, FilesetItem> entries;

        private NBool _CheckState;
        private bool _IsUnc;


        public FilesetItem(string name, FilesetItem parent)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            this.entryName = name;
            this.parent = parent;
        }

        public bool HasCheckedChildren()
        {
            if (entries != null)
                return entries.Values.Any(item => (NBool.Null != item.CheckState) || item.HasCheckedChildren());

            return false;
        }

        public bool IsChecked
        {
            get { return (NBool.True == this._CheckState); }
        }

        public NBool CheckState
        {
            get { return _CheckState; }
            set
            {
                _CheckState = value;

                // Children are detached (parent cleared) and discarded, so the new state applies
                // to the whole subtree.
                if (entries != null)
                {
                    foreach (FilesetItem temp in entries.Values)
                    {
                        temp.parent = null;
                    }

                    entries = null;
                }
            }
        }


        public string Path
        {
            get { return Path_R(new StringBuilder()).ToString(); }
        }

        private StringBuilder Path_R(StringBuilder builder)
        {
            if (parent != null)
                return parent.Path_R(builder).Append(parent.parent == null ? (IsUnc ? String.Format(@"\\{0}", entryName) : entryName) : String.Format(@"\{0}", entryName));

            return builder;
        }

        public FilesetItem Parent
        {
            get { return parent; }
        }

        public bool IsUnc
        {
            get { return _IsUnc; }
            set { _IsUnc = value; }
        }


        public FilesetItem Get(string entryName)
        {
            if (this.entries == null)
                return null;

            FilesetItem result;

            if (!this.entries.TryGetValue(entryName, out result))
                return null;

            return result;
        }

        public FilesetItem New(string entryName)
        {
            // The initializer runs before the child has entries, so it only copies the state. A
            // name already present, ignoring case, is rethrown as DuplicatedNameException.
            FilesetItem result = new FilesetItem(entryName, this) {CheckState = this.CheckState};

            if (this.entries == null)
                this.entries = new Dictionary<string, FilesetItem>(StringComparer.OrdinalIgnoreCase);

            try
            {
                this.entries.Add(entryName, result);
            }
            catch (ArgumentException)
            {
                throw new DuplicatedNameException(string.Format("Name {0    }/{1} already exists.", Path, entryName));
            }

            return result;
        }

        public List<string> GetPaths(NBool nbool)
        {
            List<string> result = new List<string>();

            GetPaths_R(result, nbool);

            return result;
        }

        private void GetPaths_R(List<string> paths, NBool nbool)
        {
            // A matching node is added without descending into it, and the root is never added
            // because its parent is null.
            if (parent != null && CheckState == nbool)
            {
                paths.Add(Path);
            }
            else if (entries != null)
            {
                foreach (var entry in entries.Values)
                {
                    entry.GetPaths_R(paths, nbool);
                }
            }
        }

    }
}
