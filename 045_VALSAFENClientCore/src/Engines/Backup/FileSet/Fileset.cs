using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Engines.Domain;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.Client.Core.Engines.Backup.FileSet
{
    /// <summary>
    /// Tree of path segments under a single root node; each node's State is True (included), False
    /// (excluded) or Null (only an intermediate node on the way to marked descendants).
    /// </summary>
    public class Fileset : Logged
    {
        private readonly FilesetItem _root;

        public Fileset(IReadOnlyCollection<BackupsetRepositoryItem> items = null)
        {
            // The root is a placeholder named by the directory separator; Find and FindTop return
            // null rather than the root, and Collect skips it because it has no parent.
            _root = new FilesetItem(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture), null);

            if (items == null)
            {
                return;
            }
            // Folder inclusions go in first so that the file pass below can ask Includes() whether
            // a file is already covered by a folder.
            BackupsetRepositoryItem[] folderInclusions = items
                .Where(item => item.BackupOption.HasFlag( BackupOption.IsFolder) && !item.IsExcluded)
                .ToArray();
            this.ExplicitlyAdd(folderInclusions);

            // Exclusions are added after the folders, so an excluded path below an included folder
            // sets False on a node that already exists in that branch.
            BackupsetRepositoryItem[] folderExclusions = items.Where(item => item.IsExcluded).ToArray();
            this.ExplicitlyAdd(folderExclusions);

            // A file is added only when no included ancestor covers it, unless it carries the
            // live-protect flag, which has to be stored on its own node.
            BackupsetRepositoryItem[] fileInclusions = items
                .Where(item => !item.BackupOption.HasFlag( BackupOption.IsFolder) && ( item.BackupOption.HasFlag( BackupOption.IsLiveProtect) || !this.Includes(item.Path)) && !item.IsExcluded)
                .ToArray();
            this.ExplicitlyAdd(fileInclusions);
        }

        /// <summary>
        /// Sets state, file flag and live flag straight on the node, without the pruning that
        /// Include and Exclude do; the order of the calls in the constructor therefore decides the
        /// result.
        /// </summary>
        private void ExplicitlyAdd(IReadOnlyCollection<BackupsetRepositoryItem> items)
        {
            foreach (var item in items)
            {
                var fsItem = FindOrCreate(item.Path);
                fsItem.State = item.IsExcluded ? NBool.False : NBool.True;
                fsItem.IsFile = !item.BackupOption.HasFlag( BackupOption.IsFolder);
                fsItem.IsLiveProtected = item.BackupOption.HasFlag( BackupOption.IsLiveProtect);
            }
        }

        /// <summary>
        /// Check if fileset doesn't contain anything. 
        /// </summary>
        public bool IsEmpty => !_root.HasAnyInclusions();

        /// <summary>
        /// Get all the included entries under the given path.
        /// </summary>
        public IReadOnlyCollection<string> GetInclusions(string path)
        {
            Guard.AgainstNullOrEmpty(path, nameof(path));
            // Find returns null for a path that has no node of its own; the private overload then
            // returns an empty list.
            return GetInclusions(Find(path));
            
        }

        /// <summary>
        /// Get all the included file entries in the whole fileset.
        /// </summary>
        public IReadOnlyCollection<string> GetFileInclusions()
        {
            return _root.GetFiles(NBool.True);
        }

        /// <summary>
        /// Get all the included folder entries in the whole fileset.
        /// </summary>
        public IReadOnlyCollection<string> GetFolderInclusions()
        {
            return _root.GetFolders(NBool.True);
        }

        /// <summary>
        /// Get all included entries in the whole fileset.
        /// </summary>
        /// <returns></returns>
        public IReadOnlyCollection<string> GetInclusions()
        {
            return this.GetInclusions(_root);
        }

        /// <summary>
        /// Get all the excluded folder entries in the whole fileset.
        /// </summary>
        public IReadOnlyCollection<string> GetFolderExclusions()
        {
            return _root.GetFolders(NBool.False);
        }

        /// <summary>
        /// Get all the excluded file entries in the whole fileset.
        /// </summary>
        public IReadOnlyCollection<string> GetFileExclusions()
        {
            return _root.GetFiles(NBool.False);
        }

        private IReadOnlyCollection<string> GetInclusions(FilesetItem head)
        {
            // Paths are collected from the head downward, so an included folder and included
            // entries inside it are all listed.
            return head?.GetAllPaths(NBool.True) ?? new List<string>();
        }

        /// <summary>
        /// Get all excluded entries in the whole fileset.
        /// </summary>
        public IReadOnlyCollection<string> GetExclusions()
        {
            return GetExclusions(_root);
        }

        /// <summary>
        /// Get all the excluded entries under the given path.
        /// </summary>
        public IReadOnlyCollection<string> GetExclusions(string path)
        {
            Guard.AgainstNullOrEmpty(path, nameof(path));
            return GetExclusions(Find(path));
        }

        private IReadOnlyCollection<string> GetExclusions(FilesetItem head)
        {
            return head?.GetAllPaths(NBool.False) ?? new List<string>();
        }

        /// <summary>
        /// Add the given file to fileset.
        /// </summary>
        public FilesetItem IncludeFile(string filePath, bool isLiveProtected)
        {
            Guard.AgainstNullOrEmpty(filePath, nameof(filePath));
            return Include(filePath, true, isLiveProtected);
        }

        /// <summary>
        /// Add the given folder to fileset.
        /// </summary>
        public FilesetItem IncludeFolder(string folderPath, bool isLiveProtected)
        {
            Guard.AgainstNullOrEmpty(folderPath, nameof(folderPath));
            return Include(folderPath, false, isLiveProtected);
        }

        /// <summary>
        /// Only folders are reconciled with what is already in the tree; a file is always set to
        /// True on its own node without pruning.
        /// </summary>
        private FilesetItem Include(string path, bool isFile, bool isLiveProtected)
        {
            LogTree("Include {0}{1} '{2}'", isFile ? "[File  ]" : "[Folder]", isLiveProtected ? "[Live]" : "      ", path.EscapeCharsForFormatting());

            var itemPath = new FilesetItemPath(path);

            var state = NBool.True;
            if (!isFile)
            {
                // FindTop returns the deepest existing node on the path, which is either the node
                // for this path or its nearest existing ancestor.
                var ancestorOrSelf = itemPath.FindTop(_root);
                if (ancestorOrSelf != null)
                {
                    // The path already has a node of its own, so its current state decides how the
                    // inclusion is stored.
                    if (ReferenceEquals(ancestorOrSelf, itemPath.Find(_root))) // обрабатываем эти случаи отдельно, когда совпали
                    {
                        if (ancestorOrSelf.State == NBool.False)
                        {
                            // Re-including an explicitly excluded folder turns it back into a
                            // plain intermediate node, leaving it to inherit its state from above.
                            state = NBool.Null;
                        }

                        else if (ancestorOrSelf.State == NBool.True)
                        {
                            // The folder is already included: only the live flag is refreshed, and
                            // its sub-entries are dropped because the folder now covers them.
                            ancestorOrSelf.IsLiveProtected = isLiveProtected;
                            ancestorOrSelf.RemoveAll();
                            return ancestorOrSelf;
                        }
                        else
                        {
                            // The node is intermediate: if the nearest marked ancestor is
                            // included, Null is enough to inherit it; if that ancestor is
                            // excluded, True is needed to override it.
                            FilesetItem parentExcluded = FindParentWithState(ancestorOrSelf);
                            if(parentExcluded != null)
                            {
                                state = parentExcluded.State == NBool.True ? NBool.Null : NBool.True;
                            }
                        }
                    }

                    // An included ancestor already covers this folder, so nothing is added.
                    if (ancestorOrSelf.State == NBool.True)
                    {
                        return ancestorOrSelf;
                    }
                }
            }

            var itemForInclude = itemPath.FindOrCreate(_root);
            // State and flags are written only after the reconciliation above, because that code
            // reads the existing node's State.
            itemForInclude.State = state;
            itemForInclude.IsFile = isFile; // ставим только после самой обработки
            if (!isFile)
            {
                // The included folder replaces everything below it, and nodes above it that now
                // lead nowhere are pruned.
                itemForInclude.RemoveAll();
                itemForInclude.CutOffTails();
            }
            itemForInclude.IsLiveProtected = isLiveProtected; // ставим только после самой обработки
            LogTree("--------------");
            return itemForInclude;
        }

        /// <summary>
        /// Check if any parent of the entry at the given path is in the included state.
        /// </summary>
        public bool HaveIncludedParent(string path)
        {
            // Only existing nodes are read; when the path has no node of its own, its deepest
            // existing ancestor is checked as well.
            Guard.AgainstNullOrEmpty(path, nameof(path));
            var itemPath = new FilesetItemPath(path);
            var item = itemPath.FindTop(_root);
            if (item == null)
            {
                return false;
            }
            if (!ReferenceEquals(item, itemPath.Find(_root)) && item.State == NBool.True)
            {
                return true;
            }
            while ((item = item.Parent) != null)
            {
                if (item.State == NBool.True)
                {
                    return true;
                };
            }
            return false;
        }

        /// <summary>
        /// Exclude the given path from the fileset.
        /// </summary>
        public void Exclude(string path)
        {
            Guard.AgainstNullOrEmpty(path, nameof(path));
            LogTree("Exclude {0}", path.EscapeCharsForFormatting());

            var itemPath = new FilesetItemPath(path);

            // A null FindTop means no part of the path is in the tree; nothing is included there,
            // so there is nothing to exclude.
            var ancestorOrSelf = itemPath.FindTop(_root);
            if (ancestorOrSelf != null)
            {
                if (ancestorOrSelf.State == NBool.False)
                {
                    // if path is excluded by ancestor or it's excluded itself we can leave as is
                    return;
                }

                FilesetItem fsItem = itemPath.FindOrCreate(_root);
                // The parent is already excluded, so an explicit node for the child adds nothing
                // and is dropped.
                if (fsItem.Parent != null && fsItem.Parent.State == NBool.False)
                {
                    fsItem.Parent.Remove(fsItem.Name);
                }
                else
                {
                    fsItem.State = NBool.False;
                    fsItem.RemoveAll();
                    // With no marked ancestor the path was never included, so a False node would
                    // be redundant; it is reset to Null and pruned.
                    if (FindParentWithState(fsItem) == null)
                    {
                        fsItem.State = NBool.Null;
                        fsItem.RemoveAll();
                        fsItem.CutOffTails();
                    }
                }
            }
            LogTree("--------------");
        }

        private void LogTree(string message, params object[] args)
        {
            // Dumping the whole tree is costly, so it is done only when fileset logging is turned
            // on.
            if (Context.I.LogManager.LogSettings.LogFileSet)
            {
                Log.Debug(string.Format(message, args) + "\r\n" + _root.ShowInternalTree());
            }
        }

        /// <summary>
        /// Returns the nearest ancestor whose State is not Null, or null if every ancestor up to
        /// the root is Null.
        /// </summary>
        private FilesetItem FindParentWithState(FilesetItem item)
        {
            FilesetItem parent = item;
            while ((parent = parent.Parent) != null)
            {
                if (parent.State != NBool.Null)
                {
                    break;
                }
            }
            return parent;
        }

        /// <summary>
        /// Check if the path is in the included state.
        /// </summary>
        public bool IsPathIncluded(string path)
        {
            var item = Find(path);
            return item != null && item.State == NBool.True;
        }

        /// <summary>
        /// Check if any ancestor or the path itself is in the included state.
        /// </summary>
        public bool Includes(string path)
        {
            // Walks up from the deepest existing node until it finds an explicit state; the
            // nearest marked ancestor wins.
            var item = FindTop(path);
            // go up to the root level of fileset to see if any parent is in the excluded state
            while (item != null && item.State == NBool.Null)
            {
                item = item.Parent;
            }

            return item != null && item.State == NBool.True;
        }

        /// <summary>
        /// Check if any ancestor or the path itself is in the excluded state.
        /// </summary>
        public bool Excludes(string path)
        {
            var item = FindTop(path);
            // go up to the root level of fileset to see if any parent is in the excluded state
            while (item != null && item.State == NBool.Null)
            {
                item = item.Parent;
            }

            return item != null && item.State == NBool.False;
        }

        /// <summary>
        /// Check if the path is in the excluded state.
        /// </summary>
        public bool IsPathExcluded(string path)
        {
            var item = Find(path);

            return item != null && item.State == NBool.False;
        }

        /// <summary>
        /// Searches for the ancestor-or-self of a path in a FilesetItem tree.
        /// </summary>
        public FilesetItem FindTop(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            var itemPath = new FilesetItemPath(path);
            return itemPath.FindTop(_root);
        }

        /// <summary>
        /// Searches for a path in a FilesetItem tree.
        /// </summary>
        public FilesetItem Find(string path)
        {
            Guard.AgainstNullOrEmpty(path, nameof(path));
            var itemPath = new FilesetItemPath(path);
            return itemPath.Find(_root);
        }

        /// <summary>
        /// Searches for a given path in a FilesetItem tree or adds a new entry.
        /// </summary>
        public FilesetItem FindOrCreate(string path)
        {
            Guard.AgainstNullOrEmpty(path, nameof(path));
            var itemPath = new FilesetItemPath(path);
            return itemPath.FindOrCreate(_root);
        }

        /// <summary>
        /// Returns the check-mark state of for a given path.
        /// Useful when expanding a folder in the Local Items view.
        /// </summary>
        public NBool GetCheckState(string path)
        {
            Guard.AgainstNullOrEmpty(path, nameof(path));
            var item = Find(path);
            if (item == null)
            {
                // The path has no node, so the state it inherits from its ancestors is shown.
                return Includes(path) ? NBool.True : NBool.False;
            }

            if (item.State == NBool.False) // the folder is excluded explicitly
            {
                // Null here stands for the partially-checked look: explicitly excluded, yet
                // something below is included.
                return item.HasAnyInclusions() ? NBool.Null : NBool.False; // it might still have child includes though
            }

            if (item.State == NBool.True) // the folder is included explicitly
            {
                return item.HasAnyExclusions() ? NBool.Null : NBool.True; // it might still have child excludes though
            }

            if (!item.HasAnyInclusions() && !item.HasAnyExclusions()) // item is "null" but has no includes or excludes
            {
                // An intermediate node with no marks below it inherits the state of its ancestors.
                return Includes(path) ? NBool.True : NBool.False; // check if the parent is included to represent the actual state
            }

            return NBool.Null;
        }

        /// <summary>
        /// Returns the string representation of internal structure of fileset.
        /// </summary>
        /// <returns></returns>
        public string ShowInternalTree()
        {
            return _root.ShowInternalTree();
        }

        /// <summary>
        /// Returns a boolean value indicating whether the type of fileset entry at the given path is file and it has been include to backup links  to. 
        /// </summary>
        public bool IsLiveProtected(string path)
        {
            Guard.AgainstNullOrEmpty(path, nameof(path));

            var itemPath = new FilesetItemPath(path);

            var ancestorOrSelf = itemPath.FindTop(_root);
            // A missing path, or one whose deepest existing node is excluded, is never live
            // protected.
            if (ancestorOrSelf == null || ancestorOrSelf.State == NBool.False)
            {
                return false;
            }

            // A file node is the deepest node possible, so this answers for the path itself or for
            // a path that continues below it.
            if (ancestorOrSelf.IsFile)
            {
                return ancestorOrSelf.IsLiveProtected || ancestorOrSelf.IsUnderLiveProtectedFolder; 
            }

            if (ReferenceEquals(ancestorOrSelf, itemPath.Find(_root)) && ancestorOrSelf.State != NBool.Null)
            {
                return ancestorOrSelf.State == NBool.True && (ancestorOrSelf.IsLiveProtected || ancestorOrSelf.IsUnderLiveProtectedFolder);
            }

            // Walks up from the nearest existing node; the first explicit state decides: True
            // takes its live flags, False means not protected.
            while (true)
            {
                if (ancestorOrSelf.State == NBool.True)
                {
                    return ancestorOrSelf.IsLiveProtected || ancestorOrSelf.IsUnderLiveProtectedFolder;
                }

                if (ancestorOrSelf.State == NBool.False)
                {
                    return false;
                }

                var parent = ancestorOrSelf.Parent;

                if(parent == null)
                {
                    return false;
                }
                ancestorOrSelf = parent;
            }
            
        }

        /// <summary>
        /// Returns a boolean value indicating whether the entry was explicitly added either by call IncludeFile or by set corresponded flag in Backupset explorer. 
        /// </summary>
        public bool IsExplicitlyLiveProtected(string path)
        {
            Guard.AgainstNullOrEmpty(path, nameof(path));
            var fsItem = Find(path);
            // Only the path's own included node counts; live protection inherited from a folder
            // does not.
            return fsItem != null && fsItem.IsChecked && fsItem.IsLiveProtected;
        }

        /// <summary>
        /// Returns an enumerator that iterates, in the depth-first order, over all elements in tree.
        /// </summary>
        public IEnumerable<FilesetItem> EnumerateSubItems()
        {
            return _root.EnumerateSubItems();
        }

        /// <summary>
        /// Returns a value indicating if the path has Live Protect mark 
        /// </summary>
        public bool IsUnderLiveProtectedFolder(string path)
        {
            Guard.AgainstNullOrEmpty(path, nameof(path));
            
            var itemPath = new FilesetItemPath(path);
            
            var ancestorOrSelf = itemPath.FindTop(_root);
            if (ancestorOrSelf != null)
            {
                // For the node itself, an explicit live flag takes priority and gives false; only
                // inherited protection counts.
                if (ReferenceEquals(ancestorOrSelf,itemPath.Find(_root)))
                {
                    if (ancestorOrSelf.IsLiveProtected)
                        return false;
                    return ancestorOrSelf.IsUnderLiveProtectedFolder;
                }
                // вверх по дереву
                return ancestorOrSelf.IsLiveProtected || ancestorOrSelf.IsUnderLiveProtectedFolder;
            }
            return false;
        }

        /// <summary>
        /// Returns disable LiveProtect  
        /// </summary>
        public void DisableLiveProtectDir(string folderPath)
        {
            Guard.AgainstNullOrEmpty(folderPath, nameof(folderPath));
            var fsItem = Find(folderPath);
            if (fsItem != null)
            {
                if (fsItem.IsFile)
                {
                    // Throws only when the node exists and is a file; a missing path is silently
                    // ignored.
                    throw new ArgumentException(folderPath.EscapeCharsForFormatting() + " is not a folder.");
                }
                fsItem.IsLiveProtected = false;
            } 
        }

        /// <summary>
        /// Returns disable LiveProtect for a file
        /// </summary>
        public void DisableLiveProtectFile(string filePath)
        {
            Guard.AgainstNullOrEmpty(filePath, nameof(filePath));
            var fsItem = Find(filePath);
            if (fsItem != null)
            {
                if (!fsItem.IsFile)
                {
                    throw new ArgumentException(filePath.EscapeCharsForFormatting() + " is not a file.");
                }
                fsItem.IsLiveProtected = false;
            } 
        }

        /// <summary>
        /// Returns a boolean value indicating whether there are items under a path provided as a parameter. 
        /// </summary>
        public bool HasFilesOrFolders(string folderPath)
        {
            Guard.AgainstNullOrEmpty(folderPath, nameof(folderPath));
           
            var itemPath = new FilesetItemPath(folderPath);
            var ancestorOrSelf = itemPath.FindTop(_root);
            // True only when the path has a node of its own that has children.
            return ancestorOrSelf != null && (ReferenceEquals(ancestorOrSelf, itemPath.Find(_root))) && !ancestorOrSelf.IsEmpty; // не пуста ли этоа папка
        }

        /// <summary>
        /// Returns a boolean value indicating whether there are any items under a path provided as a parameter matching passed predicate. 
        /// </summary>
        public bool HasFilesOrFolders(string folderPath, Func <FilesetItem, bool> predicate)
        {
            Guard.AgainstNullOrEmpty(folderPath, nameof(folderPath));
            Guard.AgainstNull(predicate, nameof(predicate));

            var itemPath = new FilesetItemPath(folderPath);
            var ancestorOrSelf = itemPath.FindTop(_root);
            return ancestorOrSelf != null && (ReferenceEquals(ancestorOrSelf, itemPath.Find(_root))) && ancestorOrSelf.EnumerateSubItems().Any(predicate); 
        }

        /// <summary>
        /// Returns a boolean value indicating whether the item parent has been included. 
        /// </summary>
        public bool IsUnderProtectedFolder(string folderPath)
        {
            Guard.AgainstNullOrEmpty(folderPath, nameof(folderPath));
            
            var itemPath = new FilesetItemPath(folderPath);

            var ancestorOrSelf = itemPath.FindTop(_root);
            if (ancestorOrSelf != null)
            {
                // The path's own node is skipped, so only ancestors with an explicit state,
                // included or excluded, count.
                if ((ReferenceEquals(ancestorOrSelf, itemPath.Find(_root))))
                    ancestorOrSelf = ancestorOrSelf.Parent;

                while (ancestorOrSelf != null)
                {
                    if (ancestorOrSelf.State != NBool.Null)
                    {
                        return true;
                    };
                    ancestorOrSelf = ancestorOrSelf.Parent;
                }
            }
            return false;   
        }

        /// <summary>
        /// Returns a boolean value indicating whether the LiveProtection mode has been enabled. 
        /// </summary>
        public bool GetIsLiveProtectEnabled()
        {
            return _root.EnumerateSubItems().Any(item => item.IsLiveProtected);
        }
    }
}
