/*
 * Lists drives, special folders, subfolders and files, and works out file and folder sizes for
 * backup selection. Results are held in dictionaries keyed case-insensitively by path, with a
 * directory separator appended to directory keys. Each list is filled on first query and kept
 * until Refresh. The cache keeps raw enumeration results and applies the backup set filter from
 * OnlineBackupFilterFactory on every read, so one cached listing serves calls with and without
 * fileset exclusions. GetFolderSize walks the tree through GetSubFolders and GetFiles, and a
 * "network path was not found" failure is turned into EnumerateNetworkFolderException instead of
 * being logged and skipped.
 */
using Alphaleonis.Win32.Filesystem;
using Integration.PInvoke;
using Integration.PInvoke.FileSystemProvider;
using Operations;
using VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter;
using VALSAFEN.Client.Core.Engines.Backup.ReparsePoints;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.Tools;
using DorbeVex.Client.Library.Pinvoke;
using DorbeVex.Client.Library.Tools;
using DorbeVex.ObraLio.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Directory = Alphaleonis.Win32.Filesystem.Directory;
using DirectoryInfo = Alphaleonis.Win32.Filesystem.DirectoryInfo;
using DriveInfo = Alphaleonis.Win32.Filesystem.DriveInfo;
using FileInfo = Alphaleonis.Win32.Filesystem.FileInfo;
using FileSystemInfo = Alphaleonis.Win32.Filesystem.FileSystemInfo;
using Path = Alphaleonis.Win32.Filesystem.Path;

namespace VALSAFEN.Client.Core.Engines.Backup.FileSystem
{
    /// <summary>
    /// Every caller that goes through Instance shares one set of cached listings, and they stay
    /// until Refresh replaces the dictionaries.
    /// </summary>
    public class FileSystemCache : Operations.Logger.Logged, IFileSystemCache
    {
        #region private

        private readonly Dictionary<string, NodeType> _specialFolders = new Dictionary<string, NodeType>(StringComparer.OrdinalIgnoreCase);

        // key is directory name
        // value is a list of objects in it
        private Dictionary<string, Dirs> _cacheDirs = new Dictionary<string, Dirs>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Holds each directory's unfiltered file list, keyed by the directory path with its
        /// trailing separator. An entry is stored only after enumeration succeeds.
        /// </summary>
        private Dictionary<string, Files> _cacheFiles = new Dictionary<string, Files>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Holds raw file sizes keyed by full file path, before any filtering. A file whose size
        /// could not be read is stored as 0.
        /// </summary>
        private Dictionary<string, long> _cacheFilesSize = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        //key is local drive name, value is the drive found for it
        private Dictionary<string, Drive> _driveNames = new Dictionary<string, Drive>();
        /// <summary>
        /// Holds drives per requested type. An entry is created before enumeration, so a type that
        /// failed to enumerate keeps whatever was found, possibly nothing, until Refresh.
        /// </summary>
        private Dictionary<DriveType, List<Drive>> _drives = new Dictionary<DriveType, List<Drive>>();
        /// <summary>
        /// Holds the root targets of reparse-point folders that have already been enumerated. A
        /// second folder pointing to the same target gets an empty subfolder list, so the same tree
        /// is not listed twice.
        /// </summary>
        private HashSet<string> _reparsePointTargets =new HashSet<string>();
        /// <summary>
        /// Built once by the first GetSpecialFolders call. Refresh does not reset it.
        /// </summary>
        private List<string> _specialNodes;

        /// <summary>
        /// List holds full subfolder paths that end with a separator. Size is -1 until
        /// GetFolderSize sums the subtree on the instance it holds.
        /// </summary>
        private class Dirs
        {
            public List<string> List { get; set; } = new List<string>();
            public long Size { get; set; } = -1;
        }

        /// <summary>
        /// Size is the sum of the lengths in List. The instances handed out by GetCachedFiles
        /// always have it computed, even when List is empty.
        /// </summary>
        private class Files
        {
            public List<SmallFileInfo> List { get; set; } = new List<SmallFileInfo>();
            public long Size { get; set; } = -1;
        }

        #endregion

        #region static

        /// <summary>
        /// Created on first access to Instance. Passing false selects Lazy's mode that does no
        /// locking.
        /// </summary>
        private static readonly Lazy<IFileSystemCache> _lazyInstance = new Lazy<IFileSystemCache>(() => new FileSystemCache(), false);

        public static IFileSystemCache Instance
        {
            get
            {
                return _lazyInstance.Value;
            }
        }

        #endregion

        #region IFileSystemCache Members

        /// <summary>
        /// Replaces each cache, including the drive name map and the reparse targets, and refreshes
        /// the filter factory so the next queries enumerate again against current exclusions.
        /// _specialNodes and _specialFolders are kept.
        /// </summary>
        public void Refresh()
        {
            _cacheDirs = new Dictionary<string, Dirs>(StringComparer.OrdinalIgnoreCase);
            _cacheFiles = new Dictionary<string, Files>(StringComparer.OrdinalIgnoreCase);
            _cacheFilesSize = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            _drives = new Dictionary<DriveType, List<Drive>>();
            _driveNames = new Dictionary<string, Drive>();
            _reparsePointTargets = new HashSet<string>();
            OnlineBackupFilterFactory.Instance.Refresh();
        }

        /// <summary>
        /// Collects Desktop, Favorites, Documents and Pictures on the first call. A folder that
        /// resolves to an empty path is left out.
        /// </summary>
        public IEnumerable<string> GetSpecialFolders(bool useFilesetExclusions = true)
        {
            if (_specialNodes == null)
            {
                _specialNodes = new List<string>();

                string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                SysLog.Info("Desktop=" + desktop);
                if (!string.IsNullOrEmpty(desktop) && !_specialFolders.ContainsKey(desktop))
                {
                    _specialNodes.Add(desktop);
                }
                string favs = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
                SysLog.Info("Favorites=" + favs);
                if (!string.IsNullOrEmpty(favs) && !_specialFolders.ContainsKey(favs))
                {
                    _specialNodes.Add(favs);
                }
                string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                SysLog.Info("Personal=" + documents);
                if (!string.IsNullOrEmpty(documents) && !_specialFolders.ContainsKey(documents))
                {
                    _specialNodes.Add(documents);
                }
                string pictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                SysLog.Info("MyPictures=" + pictures);
                if (!string.IsNullOrEmpty(pictures) && !_specialFolders.ContainsKey(pictures))
                {
                    _specialNodes.Add(pictures);
                }
            }
            // The filter runs lazily when the caller enumerates, so useFilesetExclusions takes
            // effect per call, not per cached list.
            return Filter(_specialNodes, node => new BackupsetFolder(node), useFilesetExclusions);
        }

        /// <summary>
        /// Returns a drive only if an earlier GetDrives call recorded its root. For example,
        /// "C:\Data\x" has root "C:\", which matches a DriveInfo name. _driveNames uses the default
        /// case-sensitive comparer, so the root's casing must match what was recorded.
        /// </summary>
        public Drive GetDrive(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            string root = Path.GetPathRoot(path);
            if (!string.IsNullOrEmpty(root))
            {
                Drive found;
                if (!_driveNames.TryGetValue(root, out found))
                {
                    return null;
                }
                return found;
            }
            return null;
        }

        /// <summary>
        /// Only an exact recorded drive root such as "C:\" counts as a drive. A recorded Fixed
        /// drive gives DriveLocal and any other recorded type gives DriveNetwork. Other paths give
        /// FolderNetwork when UNC and FolderLocal otherwise. A null path skips the first lookup and
        /// reaches _driveNames.TryGetValue, which throws ArgumentNullException.
        /// </summary>
        public NodeType GetNodeType(string path)
        {
            NodeType value;
            if (!string.IsNullOrEmpty(path) && _specialFolders.TryGetValue(path, out value))
            {
                return value;
            }
            Drive found;
            if (!_driveNames.TryGetValue(path, out found))
            {
                return PathUtils.IsUnc(path) ? NodeType.FolderNetwork : NodeType.FolderLocal;
            }
            return found.DriveType == DriveType.Fixed ? NodeType.DriveLocal : NodeType.DriveNetwork;
        }

        /// <summary>
        /// Each drive found is also registered in _driveNames so that GetDrive and GetNodeType can
        /// recognise it. Network drives come from persistent mappings and then registry shares, and
        /// all other types come from DriveInfo.
        /// </summary>
        public IEnumerable<Drive> GetDrives(DriveType driveType, bool useFilesetExclusions = true)
        {
            using (Operation operation = this.Operation(0, "GetDrives",
                  ReportLogModes.Log | ReportLogModes.Report,
                  Operations.Logger.LogLevel.Verbose, null, false))
            {
                List<Drive> found;
                if (_drives.TryGetValue(driveType, out found))
                {
                    operation.Info("Return [{0}] cached [{1}] drives", found.Count, driveType);
                }
                else
                {
                    operation.Info("Geting drives of type [{0}]", driveType);
                    found = new List<Drive>();
                    // The list is cached before it is filled. If the network branch throws, the
                    // drives added so far stay cached.
                    _drives[driveType] = found;
                    if (DriveType.Network == driveType)
                    {
                        try
                        {
                            //adding all mapped drives on to collection
                            foreach (NETRESOURCE nr in NetworkResources.GetPersistentNetDrives())
                            {
                                string localName = nr.lpLocalName;
                                string remoteName = nr.lpRemoteName;
                                if (string.IsNullOrEmpty(localName) || string.IsNullOrEmpty(remoteName))
                                    continue;
                                // Appends a separator so that "Z:" becomes "Z:\", the same form as
                                // DriveInfo names and Path.GetPathRoot results.
                                if (!localName.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                                    localName += System.IO.Path.DirectorySeparatorChar.ToString();
                                MappedDrive newMappedDrive = new MappedDrive(localName, remoteName);
                                _driveNames[newMappedDrive.Name] = newMappedDrive;
                                operation.Info("Found NETRESOURCE : name=[{0}], remote=[{1}]", newMappedDrive.Name, newMappedDrive.RemoteName);
                                found.Add(newMappedDrive);
                            }
                            // Covers mapped drives that are currently disconnected. List.Contains
                            // compares exactly and case-sensitively against names that end with a
                            // separator.
                            List<string> alreadyAdded = found.Select(x => x.Name).ToList();
                            //if some already mapped drives are disconnected then they will no show in collection got from NetworkResources.GetPersistentNetDrives()
                            //checking shares in registry for remaining items
                            foreach (NetShare share in FileSystemProvider.GetSharesFromRegistry())
                            {
                                if (!alreadyAdded.Contains(share.LocalName))
                                {
                                    MappedDrive newMappedDrive = new MappedDrive(share.LocalName, share.RemoteName);
                                    _driveNames[newMappedDrive.Name] = newMappedDrive;
                                    operation.Info("Found in registry: name=[{0}], remote=[{1}]", newMappedDrive.Name, newMappedDrive.RemoteName);
                                    found.Add(newMappedDrive);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            operation.Error(ex);
                        }
                    }
                    else
                    {
                        // Every non-network type, such as Fixed or Removable, is matched against
                        // DriveInfo.DriveType.
                        DriveType systemDriveType = ToSystemDriveType(driveType);

                        foreach (var drive in DriveInfo.GetDrives())
                        {
                            if (drive.DriveType == systemDriveType)
                            {
                                var newDrive = new Drive(drive.Name, driveType);
                                _driveNames[drive.Name] = newDrive;
                                operation.Info("Found : name=[{0}]", newDrive.Name);
                                found.Add(newDrive);
                            }
                        }
                    }
                    operation.Info("Found total=[{0}]", found.Count);
                }
                return Filter(found, drive => new BackupsetFolder(drive.Name), useFilesetExclusions);
            }
        }

        /// <summary>
        /// Maps each listed value to itself. Any value not listed falls to Unknown.
        /// </summary>
        private static DriveType ToSystemDriveType(DriveType driveType)
        {
            switch (driveType)
            {
                case DriveType.CDRom:
                    return DriveType.CDRom;
                case DriveType.Fixed:
                    return DriveType.Fixed;
                case DriveType.Ram:
                    return DriveType.Ram;
                case DriveType.Network:
                    return DriveType.Network;
                case DriveType.NoRootDirectory:
                    return DriveType.NoRootDirectory;
                case DriveType.Removable:
                    return DriveType.Removable;
                case DriveType.Unknown:
                default:
                    return DriveType.Unknown;
            }
        }

        /// <summary>
        /// Adds the lengths of this folder's files, after fileset exclusions and isInExclusions, to
        /// the recursive total of its filtered subfolders. For example, files of 100 and 50 bytes
        /// with the 50 excluded, plus subfolders of 200 and 300, give 100 + 500 = 600. A null
        /// predicate excludes nothing.
        /// </summary>
        public long GetFolderSize(string dir, Func<string, bool> isInExclusions)
        {
            System.Guard.AgainstNullOrEmpty(dir, "dir");
            if (isInExclusions == null)
            {
                isInExclusions = _ => false;
            }
            // Folders are passed with a trailing separator, as in "C:\Data\", while files are
            // passed by FullName. Predicates can tell the two apart by that form.
            if (isInExclusions(dir.AppendDirectorySeparator()))
            {
                return 0;
            }
            Dirs dirs = GetSubFolders(dir);
            long dirsSize = GetFiles(dir)
                .Where(it => !isInExclusions(it.FullName))
                .Sum(it => it.Length);
            if (dirs.Size == -1)
            {
                // Recursion goes as deep as the folder tree. Listings reached through reparse
                // points whose target was already enumerated come back empty, so their contents
                // are counted once.
                dirs.Size = Filter(dirs.List, d => new BackupsetFolder(d), true)
                    .Sum(sub => GetFolderSize(sub, isInExclusions));
            }
            return dirs.Size + dirsSize;
        }

        /// <summary>
        /// Caches the raw size before filtering, then returns 0 for a file the backup set filter
        /// rejects. For a reparse point, the size of its root target is used when one resolves.
        /// With inKb, integer division applies, so 1500 bytes gives 1.
        /// </summary>
        public long GetFileSize(string filePath, bool inKb)
        {
            System.Guard.AgainstNullOrEmpty(filePath, "filePath");
            long fileSize;
            if (!_cacheFilesSize.TryGetValue(filePath, out fileSize))
            {
                try
                {
                    var fileInfo = new FileInfo(filePath);
                    fileSize = fileInfo.Length;
                    // Tests the ReparsePoint bit of the attribute mask.
                    if (((int)fileInfo.Attributes & (int)FileAttributes.ReparsePoint) ==
                        (int)FileAttributes.ReparsePoint)
                    {
                        var rootTarget = ReparsePointsUtils.GetReparsePointRootTarget(filePath);
                        if (!string.IsNullOrWhiteSpace(rootTarget))
                        {
                            var targetFileInfo = new FileInfo(rootTarget);
                            fileSize = targetFileInfo.Length;
                        }
                    }
                    _cacheFilesSize[filePath] = fileSize;
                }
                catch (Exception ex)
                {
                    Log.Warn("Cannot get filesize for [{0}]. {1}", filePath, ex.Message);
                    // Detection relies on the text of the exception message. The network case
                    // throws without caching, so later calls try again.
                    if (ex.Message.Contains("The network path was not found"))
                    {
                        //Network path not found error on Windows Disaster Recovery
                        throw new EnumerateNetworkFolderException();
                    }
                    // Caching 0 stops later calls from retrying this path until Refresh.
                    _cacheFilesSize[filePath] = 0;
                    return 0;
                }
            }
            if (!FilterSingle(new BackupsetFile(filePath), true))
            {
                return 0;
            }
            return inKb ? fileSize / 1024 : fileSize;
        }

        /// <summary>
        /// Returns the size after default fileset exclusions, summed over files directly in the
        /// folder only.
        /// </summary>
        public long GetFilesSizeOfFolder(string dirname)
        {
            return GetCachedFiles(dirname).Size;
        }

        public IEnumerable<SmallFileInfo> GetFiles(string dirname, bool useFilesetExclusions = true)
        {
            return GetCachedFiles(dirname, useFilesetExclusions).List;
        }

        /// <summary>
        /// Enumerates only file entries and caches the raw list sorted by name. It returns a new
        /// Files holding the filtered list and its size, so filtering never alters the cached
        /// entry. After an access, not-found or other non-network error, nothing is cached and an
        /// empty result is returned, so the next call enumerates again.
        /// </summary>
        private Files GetCachedFiles(string dirname, bool useFilesetExclusions = true)
        {
            using (Operation operation = this.Operation(0, "GetCachedFiles",
                   ReportLogModes.Log,
                   Operations.Logger.LogLevel.Verbose, null, false))
            {
                dirname = dirname.AppendDirectorySeparator();
                // get from cache
                Files files;
                if (!_cacheFiles.TryGetValue(dirname, out files))
                {
                    files = new Files();
                    try
                    {
                        DirectoryEnumerationFilters filters = new DirectoryEnumerationFilters()
                        {
                            ErrorFilter = ErrorFilter,
                            InclusionFilter = info => FileExistsChecker.IsFile(info.Attributes),
                        };
                        // Cast to FileInfo holds because the inclusion filter admits only file
                        // attributes. Names are ordered with the default string comparer.
                        var fileInfos =
                            Directory.EnumerateFileSystemEntryInfos<FileSystemInfo>(dirname, filters)
                                    .Cast<FileInfo>()
                                    .Select(f => new SmallFileInfo(f))
                                    .OrderBy(it => it.Name)
                                    .ToArray();
                        files.List.AddRange(fileInfos);
                        files.Size = files.List.Sum(fi => fi.Length);
                        _cacheFiles[dirname] = files;
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        operation.Warn("[{0}] - {1}", dirname, ex.Message);
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                        operation.Warn("[{0}] - {1}", dirname, ex.Message);
                    }
                    catch (Exception ex)
                    {
                        operation.Error("Gettings files from [{0}] - {1}", dirname, ex.Message);
                        if (ex.Message.Contains("The network path was not found"))
                        {
                            //Network path not found error on Windows Disaster Recovery 
                            throw new EnumerateNetworkFolderException();
                        }
                    }
                }
                var cache = new Files();
                // Filtering runs again on every call, against the cached raw list.
                cache.List = Filter(files.List, f => new BackupsetFile(f.FullName, f.Length, f.LastWriteTime), useFilesetExclusions).ToList();
                cache.Size = cache.List.Sum(fi => fi.Length);
                // Reports the filtered count. GetSubFolders, by contrast, reports the unfiltered
                // count.
                operation.ItemsCount = cache.List.Count;
                return cache;
            }
        }

        /// <summary>
        /// Throws IOException for a network-path-not-found error so that enumeration aborts.
        /// GetSubFolders catches it as IOException, and GetCachedFiles catches it through its
        /// general handler. Both convert it to EnumerateNetworkFolderException. Every other error
        /// returns true.
        /// </summary>
        private bool ErrorFilter(int errorcode, string errormessage, string pathprocessed)
        {
            if (errormessage.Contains("The network path was not found"))
            {
                //Network path not found error on Windows Disaster Recovery 
                throw new IOException("The network path was not found");
            }
            return true;
        }

        public IEnumerable<string> GetDirs(string dirname, bool useFilesetExclusions = true)
        {
            return GetSubFolders(dirname, useFilesetExclusions).List;
        }

        /// <summary>
        /// Lists direct subfolders only, since recursion is disabled, ordered by name and ending
        /// with a separator. The empty entry is cached before enumeration, so a failure other than
        /// the network case leaves an empty or partial list cached until Refresh.
        /// </summary>
        private Dirs GetSubFolders(string dirname, bool useFilesetExclusions = true)
        {
            using (Operation operation = this.Operation(0, "GetSubFolders",
                   ReportLogModes.Log,
                   Operations.Logger.LogLevel.Verbose, null, false))
            {
                dirname = dirname.AppendDirectorySeparator();
                Dirs dirs;
                if (!_cacheDirs.TryGetValue(dirname, out dirs))
                {
                    dirs = new Dirs();
                    _cacheDirs[dirname] = dirs; // it should be before GetDirs(..) to prevent re-running loop
                    try
                    {
                        var dir = new DirectoryInfo(dirname);
                        var isNeedEnumerate = true;
                        if (dir.Attributes.HasFlag(FileAttributes.ReparsePoint))
                        {
                            var rootTarget = ReparsePointsUtils.GetReparsePointRootTarget(dir.FullName);
                            // HashSet.Add returns false when another reparse point already led to
                            // this root target. In that case the folder keeps an empty list.
                            isNeedEnumerate = _reparsePointTargets.Add(rootTarget);
                            operation.Debug("'{0}' targets-> '{1}'", dir.FullName, rootTarget);
                        }
                        if (isNeedEnumerate)
                        {
                            DirectoryEnumerationFilters filters = new DirectoryEnumerationFilters()
                            {
                                ErrorFilter = ErrorFilter,
                                RecursionFilter = info => false,
                                InclusionFilter = info => info.IsDirectory
                            };
                            foreach (var d in Directory.EnumerateFileSystemEntryInfos<FileSystemInfo>(dirname, filters).OrderBy(it => it.Name))
                            {
                                try
                                {
                                    // The trailing separator makes entries match the cache key
                                    // form used by GetSubFolders and GetCachedFiles.
                                    dirs.List.Add(d.FullName + Path.DirectorySeparatorChar);
                                }
                                catch (Exception ex)
                                {
                                    operation.Error(ex, "Unable to cache folder info for [{0}]", dirname);
                                }
                            }
                        } else
                        {
                            operation.Debug("Skip '{0}' because it's target was already enumerated", dir.FullName);
                        }
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        operation.Warn(ex.Message);
                    }
                    catch (IOException ex)
                    {
                        operation.Warn(ex.Message);
                        // The cached entry is removed before throwing so that a later call can
                        // enumerate the folder again.
                        if (ex.Message.Contains("The network path was not found"))
                        {
                            //Network path not found error on Windows Disaster Recovery 
                            _cacheDirs.Remove(dirname);
                            throw new EnumerateNetworkFolderException();
                        }
                    }
                    catch (Exception ex)
                    {
                        operation.Error(ex, "Gettings dirs from [{0}] - {1}", dirname, ex.Message);
                    }
                }
                // The result is a new Dirs with Size -1, so filtering never alters the cached
                // list.
                List<string> list = Filter(dirs.List, d => new BackupsetFolder(d), useFilesetExclusions).ToList();
                var result = new Dirs
                {
                    List = list
                };
                operation.ItemsCount = dirs.List.Count;
                return result;
            }
        }

        /// <summary>
        /// Filtering is deferred and runs when the result is enumerated. GetSpecialFolders and
        /// GetDrives return it without ToList.
        /// </summary>
        private IEnumerable<T> Filter<T>(IEnumerable<T> list, Func<T, DataUnit> toDataUnit, bool useFilesetExclusions)
        {
            return list
                .Where(i => FilterSingle(toDataUnit(i), useFilesetExclusions));
        }

        /// <summary>
        /// Creates a filter from the factory for each unit. Any exception while filtering counts as
        /// "cannot back up", so the unit is dropped and a warning is logged on the current
        /// operation.
        /// </summary>
        private bool FilterSingle(DataUnit unit, bool useFilesetExclusions)
        {
            try
            {
                IBackupsetFilter filter = OnlineBackupFilterFactory.Instance.CreateBackupsetFilter(useFilesetExclusions);
                return filter.CanBackupUnit(unit);
            }
            catch (Exception ex)
            {
                Operation.Current.Warn(ex, "Unable to filter unit [{0}]", unit);
                return false;
            }
        }

        #endregion
    }
}
