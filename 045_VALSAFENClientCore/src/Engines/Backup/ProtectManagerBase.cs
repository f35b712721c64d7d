using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.Enumerators;
using VALSAFEN.Client.Core.Engines.Backup.FileSet;
using VALSAFEN.Client.Core.Engines.Backup.FileSystem;
using VALSAFEN.Client.Core.Engines.Domain;
using DataUnitPath = DorbeVex.Client.Library.Core.DataUnitPath;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    /// <summary>
    /// Keeps the user's protect list as a fileset, plus the scanned roots keyed by drive root, and
    /// answers check-state, size and live-protect queries against both.
    /// </summary>
    public abstract class ProtectManagerBase : IProtectManager
    {
        private readonly Object _syncObject = new Object();
        /// <summary>
        /// Keys are path roots with a trailing separator, compared case-insensitively, so "c:\" and
        /// "C:\" find the same root.
        /// </summary>
        private Dictionary<string, DataUnit> _scannedRoots = new Dictionary<string, DataUnit>(StringComparer.OrdinalIgnoreCase);
        private Fileset _fileset = new Fileset();
        private VALSAFEN.Client.Core.Engines.Backup.SmartScanner.SmartScannerSettings _scanSettings;

        protected abstract bool IsNeedRetry();

        public void Clear()
        {
            _fileset = new Fileset();
        }

        /// <summary>
        /// Include a folder to the protect list.
        /// Any files that are under the folder will be included as well, unless something lower in the hierarchy is being excluded.
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="isLiveProtected">Does the path need live protect.</param>
        public void AddProtectDir(string folderPath, bool isLiveProtected)
        {
            Guard.AgainstNullOrEmpty(folderPath, "folderPath");

            // Paths starting with "http" are skipped silently: no fileset change and no
            // ChangeState event.
            if (folderPath.StartsWith("http", StringComparison.OrdinalIgnoreCase)) return;

            _fileset.IncludeFolder(folderPath, isLiveProtected);
            
            OnChangeState(folderPath, false);
        }

        public void DisableLiveProtectDir(string folderPath)
        {
            Guard.AgainstNullOrEmpty(folderPath, "folderPath");

            _fileset.DisableLiveProtectDir(folderPath);

            OnChangeState(folderPath, false);
        }

        /// <summary>
        /// Include a file to the protect list.
        /// If the file is already included in a parent directory, do nothing (ignore the call).
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="isLiveProtected">需要让文件单独支持liveprotect</param>
        public void AddProtectFile(string filePath, bool isLiveProtected)
        {
            Guard.AgainstNullOrEmpty(filePath, "filePath");

            _fileset.IncludeFile(filePath, isLiveProtected);

            // Unlike the folder methods, the event path gets no trailing separator because it is
            // flagged as a file.
            OnChangeState(filePath, isFile: true);
        }

        /// <summary>
        /// Exclude the path, no matter if the path was included or not.
        /// If a directory is excluded, all files, even the ones that are included, are ignored.
        /// </summary>
        /// <param name="folderPath"></param>
        public void RemoveProtectItem(string folderPath)
        {
            // A null path throws here, since there is no guard before Length is read; an empty
            // path is ignored.
            if (folderPath.Length == 0)
            {
                return;
            }

            // note! this doesn't work if we don't know for sure that the path is a folder or a file.
            _fileset.Exclude(folderPath);

            OnChangeState(folderPath, false);
        }

        /// <summary> 
        /// Get the check state of an item from the fileset.
        /// An item that is unchecked in the fileset but has already been scanned
        /// is reported as Null.
        /// </summary>
        /// <returns>The check state of the item.</returns>
        public NBool GetCheckState(string path)
        {
            NBool result = _fileset.GetCheckState(path);
            // An unchecked item that the scanner already covered is reported as Null rather than
            // False.
            if (result == NBool.False && IsScanned(path))
            {
                return NBool.Null;
            }
            return result; 
        }

        /// <summary>
        /// Check if a path is included for protection, at any level.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool IsProtected(string filePath)
        {
            return _fileset.Includes(filePath);
        }

        /// <summary>
        /// Check if the path is included (checked) directly.
        /// </summary>
        /// <param name="path">The path to check.</param>
        /// <returns>True if the path is included, false otherwise.</returns>
        public bool IsExplicitlyProtected(string path)
        {
            // True only when the path is both covered by some inclusion and sits in the included
            // path tree itself.
            return IsProtected(path) && IsIncludedPath(path);
        }

        /// <summary>
        /// Check if a path is explicitly excluded.
        /// </summary>
        /// <param name="path">The path to check.</param>
        /// <returns>True if the path is explicitly excluded, false otherwise.</returns>
        public bool IsExcluded(string path)
        {
            // Exact, case-insensitive match only; a path under an excluded folder returns false.
            return Exclusions.Any(item => item.Equals(path, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Check if the same parent as the path is already included.
        /// </summary>
        /// <param name="path">The path to check.</param>
        /// <returns>True if one of the parents of the path is included, false otherwise.</returns>
        public bool HaveProtectedParent(string path)
        {
            return _fileset.HaveIncludedParent(path);
        }

        /// <summary>
        /// Initialize a scanner.  This needs to be called before using the fileset.
        /// </summary>
        /// <param name="scannerSettings">The scanner settings.</param>
        public void WithScannerSettings(VALSAFEN.Client.Core.Engines.Backup.SmartScanner.SmartScannerSettings scannerSettings)
        {
            Guard.AgainstNull(scannerSettings, "scannerSettings");

            _scanSettings = scannerSettings;

            // DoNotScan wins over any volumes given; a null Volumes list is treated as empty, so
            // IsScanned and ScannedSize then return false and 0.
            var roots = scannerSettings.DoNotScan    // if no scaning is required...
                ? Array.Empty<DataUnit>()            // ... than return an empty root's list
                : scannerSettings.Volumes            // ... else return existed scanned roots
                  ?? Array.Empty<DataUnit>();

            SetScannerRoots(roots);
        }

        /// <summary>
        /// Checks if a path is already scanned or not.
        /// we still need to check if the path was included or excluded - that is done elsewhere.
        /// this is just about the scanning part.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool IsScanned(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            // The root lookup must match the "Name + separator" keys built in SetScannerRoots, for
            // example "C:\".
            var pathRoot = Path.GetPathRoot(filePath);

            if (!_scannedRoots.TryGetValue(pathRoot, out var scannedRoot))
            {
                return false;
            }

            var dataUnit = new DataUnitPath(filePath).Find(scannedRoot);

            if (dataUnit == null)
            {
                return false;
            }

            if (dataUnit.IsContainer)
            {
                // 如果是文件夹，那么就查询文件夹是否完成扫描.
                return _scanSettings.WasScanned(dataUnit);
            }

            return dataUnit.IsChecked == true;
        }

        public long ScannedSize(string folderPath, IBackupsetFilter backupsetFilter)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                return 0;
            }

            // A bare drive such as "C:" gets a separator so GetPathRoot yields "C:\", which is the
            // dictionary key form.
            if (folderPath[folderPath.Length - 1] == ':')
            {
                folderPath = folderPath.AppendDirectorySeparator();
            }

            DataUnit pathRoot;

            if (!_scannedRoots.TryGetValue(Path.GetPathRoot(folderPath), out pathRoot))
            {
                return 0;
            }

            var dataUnit = new DataUnitPath(folderPath).Find(pathRoot);
            var exclusions = Exclusions.ToArray();

            // A unit counts only if the backupset filter accepts it and its path starts with no
            // exclusion; the prefix test is case-sensitive.
            bool filter(DataUnit unit) =>
                backupsetFilter.CanBackupUnit(unit) &&
                (exclusions.Length == 0 ||
                 exclusions.All(e => !unit.Path().StartsWith(e)));

            if (dataUnit == null)
            {
                return 0;
            }

            if (!dataUnit.IsContainer)
            {
                return filter(dataUnit) ? dataUnit.Size : 0;
            }

            // Folders are summed over their contents through the enumerator using the same filter;
            // a file is returned as its own size or 0.
            var sizeAccumulator = new FilesEnumerator(filter);

            dataUnit.Enumerate(sizeAccumulator);

            return sizeAccumulator.Size;
        }

        /// <summary>
        /// Check if the fileset has any data.
        /// </summary>
        /// <returns>True if any folder is included, false otherwise.</returns>
        public bool HasFilesOrFolders()
        {
            return !_fileset.IsEmpty;
        }

        /// <summary>
        /// Check if the fileset has any data in a specified folder.
        /// </summary>
        /// <param name="folderPath">The path to be analyzed.</param>
        /// <returns>True if any data is under the specified path, false otherwise.</returns>
        public bool HasFilesOrFolders(string folderPath)
        {
            Guard.AgainstNullOrEmpty(folderPath, "folderPath");

            return _fileset.HasFilesOrFolders(folderPath);
        }

        public bool HasFilesOrFolders(string folderPath, Func<FilesetItem, bool> predicate)
        {
            Guard.AgainstNullOrEmpty(folderPath, "folderPath");
            Guard.AgainstNull(predicate, "predicate");

            return _fileset.HasFilesOrFolders(folderPath, predicate);
        }

        /// <summary>
        /// Use the subset passed in to override the current set
        /// </summary>
        /// <param name="backupset"></param>
        public void ApplyFileset(Fileset backupset)
        {
            Guard.AgainstNull(backupset, "backupset");
            // The passed fileset is used as-is, so later changes made through this manager also
            // change the caller's instance.
            _fileset = backupset;
        }

        public delegate void ChangeStateEventHandler(object sender, ChangeStateEventArgs e);
        public event ChangeStateEventHandler ChangeState;

        /// <summary>
        /// Folder paths get a trailing separator so listeners can tell them from file paths.
        /// </summary>
        private void OnChangeState(string path, bool isFile)
        {
            // The handler is read twice; if it is unsubscribed between the null check and the
            // call, the call throws.
            if (ChangeState != null)
            {
                if (!isFile)
                {
                    path = path.AppendDirectorySeparator();
                }

                var e = new ChangeStateEventArgs(path, isFile);
                ChangeState(this, e);
            }
        }

        #region Helper methods

        private void SetScannerRoots(IEnumerable<DataUnit> roots)
        {
            Guard.AgainstNull(roots, "roots");

            // Replaced wholesale, so roots from earlier settings do not survive; a duplicate root
            // name keeps the first root.
            _scannedRoots = new Dictionary<string, DataUnit>(StringComparer.OrdinalIgnoreCase);
            
            foreach (var root in roots)
            {
                var key = root.Name + Path.DirectorySeparatorChar;
                
                if (!_scannedRoots.ContainsKey(key))
                {
                    _scannedRoots.Add(key, root);
                }
            }
        }

        #endregion

        #region Properties

        public IReadOnlyCollection<string> IncludedDirs => _fileset.GetFolderInclusions();

        public IReadOnlyCollection<string> IncludedFiles => _fileset.GetFileInclusions();

        public IReadOnlyCollection<string> Exclusions => _fileset.GetExclusions();

        /// <summary>
        /// Count of the various meaningful datums that are added. Note that items
        /// that are added implicitly do not count towards this.
        /// </summary>
        public int ProtectedFilesCount
        {
            get
            {
                // The lock covers only this count; the other members read _fileset without it.
                lock (_syncObject)
                {
                    var inclusions = _fileset.GetInclusions();
                    return inclusions.Count;
                }
            }
        }

        /// <summary>
        ///  验证指定的路径是否处于包含路径树中.
        /// </summary>
        /// <param name="path">路径, 无论是文件路径或者是文件夹目录.</param>
        /// <returns>如果验证的目标处于被包含的树中则返回 <c>true</c> ，否则返回 <c>false</c>.</returns>
        public bool IsIncludedPath(string path)
        {
            return _fileset.IsPathIncluded(path);
        }

        /// <summary>
        /// 显示FileSet的基础库树状
        /// </summary>
        /// <returns></returns>
        public string ShowInternalTree()
        {
            return _fileset.ShowInternalTree();
        }
        #endregion

        #region LiveProtect 
        public bool GetIsLiveProtectEnabled() => _fileset.GetIsLiveProtectEnabled();

        /// <summary>
        /// 是否显示的设置了live protect.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool IsLiveProtected(string filePath)
        {
            Guard.AgainstNullOrEmpty(filePath, "filePath");

            return _fileset.IsLiveProtected(filePath);
        }

        /// <summary>
        /// 既可以是显示的设置了 live protect,  也可以是文件夹继承下来的.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool IsUnderLiveProtectedFolder(string filePath)
        {
            Guard.AgainstNullOrEmpty(filePath, "filePath");

            return _fileset.IsUnderLiveProtectedFolder(filePath);
        }

        /// <summary>
        /// 必须是私有的live protect 设置,  从父文件夹继承来的不算.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool IsExplicitlyLiveProtected(string filePath)
        {
            Guard.AgainstNullOrEmpty(filePath, "filePath");

            return _fileset.IsExplicitlyLiveProtected(filePath);
        }
        #endregion

        /// <summary>
        /// 判断文件或者文件夹是否在被保护的文件夹下面.
        /// </summary>
        /// <param name="folderPath"></param>
        public bool IsUnderProtectedFolder(string folderPath)
        {
            Guard.AgainstNullOrEmpty(folderPath, "folderPath");

            return _fileset.IsUnderProtectedFolder(folderPath);
        }

        public IEnumerable<FilesetItem> EnumerateSubItems()
        {
            return _fileset.EnumerateSubItems();
        }

        public Fileset GetFileset()
        {
            return _fileset;
        }

        #region  数据库写入相关接口

        /// <summary>
        /// 取消文件的 live protect 设置.
        /// </summary>
        public void DisableLiveProtectFile(string filePath)
        {
            Guard.AgainstNullOrEmpty(filePath, "filePath");

            _fileset.DisableLiveProtectFile(filePath);
        }

        /// <summary>
        /// 获取文件.
        /// </summary>
        /// <returns>返回涉及到的文件的列表.</returns>
        public IReadOnlyCollection<BackupsetRepositoryItem> GetFiles(bool calcBackupsetSize = true)
        {
            var fileList = new List<BackupsetRepositoryItem>();

            // Each file is marked as an online backup, plus live protect if set; the last argument
            // is true when the item is not checked.
            foreach (var file in EnumerateSubItems().Where(item => item.IsFile))
            {
                var backupOption = BackupOption.IsOnlineBackup;

                if (file.IsLiveProtected)
                {
                    backupOption |= BackupOption.IsLiveProtect;
                }

                long size = 0;

                if (calcBackupsetSize)
                {
                    // File size is looked up only when requested, since reading sizes touches the
                    // file system.
                    size = FileSystemCache.Instance.GetFileSize(file.Path);
                }

                fileList.Add(new BackupsetRepositoryItem(file.Path, backupOption, size, !file.IsChecked));
            }

            return fileList;
        }

        /// <summary>
        /// 获取文件夹列表.
        /// 条件是 item.isFile 为false 并且 item.checkState 不等于 NBool.Null 并且 item.path 不为null.
        /// </summary>
        /// <returns>返回涉及到的文件夹的列表.</returns>
        public IReadOnlyCollection<BackupsetRepositoryItem> GetDirs(bool calcBackupsetSize = true)
        {
            var dirList = new List<BackupsetRepositoryItem>();
            // Exclusions get a trailing separator so they compare equal to the folder paths the
            // size walk passes to Contains.
            var exclusions = new HashSet<String>((Exclusions ?? new List<string>())
                .Select(it => it.AppendDirectorySeparator()), StringComparer.OrdinalIgnoreCase);
            // Shared across all folders, so after one network failure is given up, later folders
            // report size 0 without retrying.
            var ignoreNetworkErrors = false;

            foreach (var dir in EnumerateSubItems().Where(item => !item.IsFile && item.State != NBool.Null)
                                                    .Where(item => !item.Path.IsNullOrEmpty()))
            {
                var backupOption = BackupOption.IsOnlineBackup | BackupOption.IsFolder;

                if (dir.IsLiveProtected) backupOption |= BackupOption.IsLiveProtect;

                long size = 0;

                if (calcBackupsetSize) 
                {
                    // A failed network folder enumeration yields size 0 rather than stopping the
                    // listing.
                    size = CalculateWithRetry(() => FileSystemCache.Instance.GetFolderSize(dir.Path, exclusions.Contains), ref ignoreNetworkErrors);
                }

                dirList.Add(new BackupsetRepositoryItem(dir.Path, backupOption, size, !dir.IsChecked));
            }

            return dirList;
        }

        /// <summary>
        /// Retries while IsNeedRetry says so, with no count limit; once it says no, sets the flag
        /// so callers skip later retries.
        /// </summary>
        public long CalculateWithRetry(Func<long> calculator, ref bool ignoreNetworkErrors)
        {
            try
            {
                return calculator();
            }
            catch (EnumerateNetworkFolderException)
            {
                if (ignoreNetworkErrors)
                {
                    return 0;
                }

                if (IsNeedRetry())
                {
                    return CalculateWithRetry(calculator, ref ignoreNetworkErrors);
                }

                ignoreNetworkErrors = true;
                return 0;
            }
        }

        #endregion
    }
}
