/*
 * Reconciles stored protection records with the live state held by a ProtectManager. The
 * constructor snapshots every database row as a ProtectedItem. Merge walks that snapshot, changes
 * flags in place on records that stay, and sorts them into update or remove lists. It then queues
 * every file the manager protects that has no record. Merge appends to the three lists without
 * clearing them, so a second call repeats entries unless the caller replaces the lists through
 * their setters.
 */
using System.Collections.Generic;
using System.Linq;
using DorbeVex.Client.Library.Core;
using DorbeVex.Common;
using SysLog = System.SysLog;

namespace DorbeVex.Client.Library.Repositories
{
    public class MergeManager
    {
        private ProtectManager _protectManager;
        private readonly List<ProtectedItem> _protectDb = new List<ProtectedItem>();
        private List<ProtectedItem> _recordsToDelete = new List<ProtectedItem>();
        private List<ProtectedItem> _itemsToAdd = new List<ProtectedItem>();
        private List<ProtectedItem> _itemsToUpdate = new List<ProtectedItem>();

        public MergeManager(IEnumerable<DatabaseRow> protectTable, ProtectManager protectManager)
        {
            foreach (DatabaseRow row in protectTable)
            {
                _protectDb.Add(new ProtectedItem(row));
            }
            _protectManager = protectManager;
        }

        public List<ProtectedItem> ItemsToAdd
        {
            get{return _itemsToAdd; }
            set { _itemsToAdd = value; }
        }

        public List<ProtectedItem> ItemsToRemove
        {
            get{return _recordsToDelete;}
            set{_recordsToDelete = value;}
        }

        public List<ProtectedItem> ItemsToUpdate
        {
            get { return _itemsToUpdate; }
            set { _itemsToUpdate = value; }
        }


        /// <summary>
        /// Matching uses ordinal, case-sensitive string equality, so "A.txt" and "a.txt" count as
        /// different files.
        /// </summary>
        private bool AlreadyProtected(string file)
        {
            return _protectDb.Any(item => item.FileName == file);
        }

        /// <summary>
        /// Returns null when no record has that exact file name.
        /// </summary>
        public ProtectedItem GetDbItem(string fileName)
        {
            return _protectDb.Find(item => item.FileName == fileName);
        }

        public void Merge()
        {
            foreach (ProtectedItem item in _protectDb)
            {
                // Records that agree with the manager on all three checks are left alone.
                if (!_protectManager.IsFileProtected(item.FileName) ||
                    item.ExplicitlyProtected != _protectManager.IsExplicitlyProtected(item.FileName) ||
                    item.Scanned != _protectManager.IsFileScanned(item.FileName))
                {
                    if (item.ExplicitlyProtected)
                    {
                        // Example: a record that is explicitly protected and was protected before,
                        // which the manager no longer marks explicit, is kept but demoted to false
                        // and false. A record that was never protected skips this step and, unless
                        // now scanned, is removed.
                        if (!_protectManager.IsExplicitlyProtected(item.FileName) && !item.NeverProtected)
                        {
                            item.ExplicitlyProtected = false;
                            item.Scanned = false;
                            ItemsToUpdate.Add(item);
                            continue;
                        }

                        if (_protectManager.IsFileScanned(item.FileName))
                        {
                            item.ExplicitlyProtected = true;
                            item.Scanned = true;
                            ItemsToUpdate.Add(item);
                            continue;
                        }
                    }

                    // Records that fell through from the block above still have the flag set, so
                    // they skip this block and are removed.
                    if(!item.ExplicitlyProtected)
                    {
                        if (_protectManager.IsExplicitlyProtected(item.FileName) || _protectManager.IsFileScanned(item.FileName))
                        {
                            item.ExplicitlyProtected = true;
                            item.Scanned = _protectManager.IsFileScanned(item.FileName);
                            ItemsToUpdate.Add(item);
                            continue;
                        }
                    }

                        ItemsToRemove.Add(item);
                }
            }

            // Each entry is cast to string, so a non-string in ProtectedFiles throws
            // InvalidCastException. New items are marked never protected and keep ID 0.
            foreach (string file in _protectManager.ProtectedFiles.Cast<string>().Where(file => !AlreadyProtected(file)))
            {
                ItemsToAdd.Add(new ProtectedItem(file, true, _protectManager.IsExplicitlyProtected(file), _protectManager.IsFileScanned(file)));
            }
        }
    }

    public class ProtectedItem
    {
        public ProtectedItem(DatabaseRow row)
        {
            ID = (int)row["recordid"];
            FileName = (string)row["tFname"];
            // A null last-protect date marks a file that has never been protected.
            NeverProtected = row.IsNull("dLastprotecdate");
            ExplicitlyProtected = (bool)row["explicitlyProtected"];
            Scanned = (bool)row["bFilterProtected"];
        }
        
        public ProtectedItem(string fileName, bool neverProtected, bool explicitlyProtected, bool scanned)
        {
            FileName = fileName;
            NeverProtected = neverProtected;
            ExplicitlyProtected = explicitlyProtected;
            Scanned = scanned;
        }

        public int ID { get; set; }
        public string FileName { get; set; }
        public bool NeverProtected { get; set; }
        public bool ExplicitlyProtected { get; set; }
        public bool Scanned { get; set; }
    }
}
