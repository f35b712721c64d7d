/*
 * Keeps process-wide static caches of directory listings, file listings with their summed sizes,
 * single-file sizes and discovered drives. Each entry is filled on first request and reused until
 * Refresh swaps in empty tables. GetDrives finds drives per DriveType, from WMI persistent network
 * connections or from DriveInfo, and registers them by root name; GetDrive and GetNodeType only
 * see drives whose type has been enumerated since the last Refresh. The listing methods look up
 * the drive and try to connect when it reports disconnected. Failures on network drives become
 * NetworkDriveException, while other failures are logged and cached as empty results.
 * GetFolderSize builds recursive totals on top of these cached listings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Collections.Specialized;
using System.Text;
using System.Management;
using DorbeVex.Common;
using DorbeVex.Library.TreeView.FSProviders;
using DorbeVex.Client.Library.Pinvoke;
using Integration.PInvoke.FileSystemProvider;
using NetworkDriveException = DorbeVex.Client.Library.Backup.NetworkDriveException;
using NetworkDriveInformation = DorbeVex.Client.Library.Backup.NetworkDriveInformation;
using NodeType = DorbeVex.Client.Library.Core.Backup.NodeType;

namespace CalnoNo.TreeView.FSProviders
{
    /// <summary>
    /// Caches file system data to improve performance
    /// </summary>
    public static class FileSystemCache
    {
        /// <summary>
        /// Maps a directory path to a Dirs listing of subfolder paths, each ending in a backslash.
        /// The key is the path after ConvertSpecial.
        /// </summary>
        private static Hashtable cacheDirs = new Hashtable();
        /// <summary>
        /// Maps a directory path to a Files listing; failed reads are stored too, as an empty list
        /// with size 0.
        /// </summary>
        private static Hashtable cacheFiles = new Hashtable();
        /// <summary>
        /// Maps a file path to a boxed long byte count, kept in raw bytes even when callers ask for
        /// kilobytes.
        /// </summary>
        private static Hashtable cacheFilesSize = new Hashtable();
        /// <summary>
        /// Holds one list per enumerated DriveType; a missing key is what makes GetDrives query the
        /// system.
        /// </summary>
        private static Dictionary<DriveType, List<DriveInformation>> drives = new Dictionary<DriveType, List<DriveInformation>>();
        /// <summary>
        /// Maps a drive root name such as "C:\" to its DriveInformation across all types. GetDrives
        /// fills it, and GetDrive and GetNodeType read it.
        /// </summary>
        private static Dictionary<string, DriveInformation> driveNames = new Dictionary<string, DriveInformation>();

        /// <summary>
        /// Clears the FileSystemCache hashes and forces a reload of information next time it's queried for.
        /// </summary>
        public static void Refresh()
        {
            // New tables are assigned rather than cleared, so drive arrays already handed out stay
            // as they were.
            cacheDirs = new Hashtable();
            cacheFiles = new Hashtable();
            cacheFilesSize = new Hashtable();
            drives = new Dictionary<DriveType, List<DriveInformation>>();
            driveNames = new Dictionary<string, DriveInformation>();

            SysLog.Info("Refresh FileSystemCache");
        }

        /// <summary>
        /// Returns an array of type <see cref="SmallFileInfo"/> for a given directory
        /// </summary>
        /// <param name="dirname">Directory to get FileInfo for</param>
        /// <returns>Returns FileInfo array</returns>
        public static SmallFileInfo[] GetFileInfos(string dirname)
        {
            // The drive is null when the path's root isn't a registered drive; the listing still
            // proceeds, just without the network checks.
            DriveInformation drive = FileSystemCache.GetDrive(dirname);

            if (drive != null && !drive.IsConnected)
            {
                // The result of Connect is ignored; if the drive stays unreachable, the listing
                // below reports it.
                drive.Connect(CONNECT.CONNECT_UPDATE_PROFILE);
            }
                    
            return GetCachedFiles(dirname, drive).list;
        }

        private static Files GetCachedFiles(string dirname)
        {
            return GetCachedFiles(dirname, null);
        }

        private static Files GetCachedFiles(string dirname, DriveInformation drive)
        {
            bool success = true;

            // Non-persistent network drives are refused before the cache is consulted, so a cached
            // listing is never returned for them.
            if (drive != null && drive.DriveType == DriveType.Network && !drive.IsPersistent)
            {
                throw NetworkDriveException.CantBackupFromNonPersistentDrives();
            }

            Files list = (Files)cacheFiles[dirname];
            if (list != null) return list;

            long size = 0;
            list = new Files();
            // Starts as an empty array so that a failed read still leaves a usable list, summed to
            // size 0 below.
            list.list = new SmallFileInfo[0];
            try
            {
                DirectoryInfo dir = new DirectoryInfo(dirname);
                FileInfo[] fis = dir.GetFiles();
                SmallFileInfo[] sfis = new SmallFileInfo[fis.Length];

                for (int x = 0; x < fis.Length; x++)
                {
                    sfis[x] = new SmallFileInfo(fis[x]);
                }

                list.list = sfis;
            }
            catch (UnauthorizedAccessException unaurEx)
            {
                SysLog.Warn(unaurEx, "Unauthorized Access to folder [{0}]", dirname);
                success = false;
            }
            catch (DirectoryNotFoundException dirNotFnd)
            {
                SysLog.Warn(dirNotFnd, "Directory [{0}] not Found", dirname);
                success = false;
            }
            catch (Exception ex)
            {
                SysLog.Error(ex, "While loading files");
                success = false;
            }

            // Only network drives surface the failure; for local or unknown drives the empty
            // result is cached and returned.
            if (!success && drive != null && drive.DriveType == DriveType.Network)
            {
                throw NetworkDriveException.CantAccessNetworkDrive(drive.Name);
            }

            // Sums the byte lengths of files directly in this folder; subfolders are not included
            // here.
            foreach (SmallFileInfo fi in list.list)
            {
                size += fi.Length;
            }
            list.size = size;

            cacheFiles[dirname] = list;
            return list;
        }

        /// <summary>
        /// Gets a StringCollection of directories for the location
        /// </summary>
        /// <param name="dirname">The directory to check</param>
        /// <returns>Returns a StringCollection of directory names</returns>
        public static StringCollection GetDirs(string dirname)
        {
            bool success;

            DriveInformation drive = FileSystemCache.GetDrive(dirname);

            if (drive != null && !drive.IsConnected)
            {
                drive.Connect(CONNECT.CONNECT_UPDATE_PROFILE);
            }

            Dirs list = GetCachedFolders(dirname, drive, out success);
            
            return list.list;
        }


        /// <summary>
        /// Returns the parent with a trailing backslash. "C:\A\B\" trims to "C:\A\B", whose last
        /// backslash is at index 4, giving "C:\A\". A root such as "C:\" trims to "C:" with no
        /// backslash left, and a backslash at index 0 also gives an empty string, which callers
        /// treat as no parent.
        /// </summary>
        private static string GetParentDir(string dir)
        {
            dir = dir.TrimEnd('\\');

            int findLastIndex = dir.LastIndexOf('\\');
            if (findLastIndex < 1) return string.Empty;

            return dir.Substring(0, findLastIndex + 1);
        }

        //This function was created to resolve a problem caused by a bug
        //in the VERITAS VSS provider. Since selecting the volume hidden by the GUID
        //caches that location wrongly as not having any folders, we need to recache
        //or purge the cache of that folders parent
        private static void RemoveDirFromCache(string dirname)
        {            
            
            string parentDir = GetParentDir(dirname);

            if (string.IsNullOrEmpty(parentDir)) return;

            // Only a parent listing already in the cache is edited; otherwise there is nothing to
            // purge.
            Dirs cachedFolders = (Dirs)cacheDirs[parentDir];
            if (cachedFolders != null && cachedFolders.list != null)
            {
                // A new Dirs replaces the cached one, holding every entry except an exact string
                // match for dirname. The parent's computed size is carried over unchanged.
                Dirs data = new Dirs();
                foreach (string folder in cachedFolders.list)
                {
                    if (folder != dirname)
                    {
                        data.list.Add(folder);
                    }
                }

                data.size = cachedFolders.size;
                cacheDirs[parentDir] = data;
            }
        }

        internal static Dirs GetCachedFolders(string dirname, out bool successfully)
        {
            return GetCachedFolders(dirname, null, out successfully);
        }

        internal static Dirs GetCachedFolders(string dirname, DriveInformation drive, out bool successfully)
        {
            successfully = true;

            if (drive != null && drive.DriveType == DriveType.Network && !drive.IsPersistent)
            {
                successfully = false;
                throw NetworkDriveException.CantBackupFromNonPersistentDrives();
            }

            // The lookup uses the name as passed.
            Dirs list = (Dirs)cacheDirs[dirname];
            if (list != null) return list;

            // From here on, the converted name is used for the listing, the log messages and the
            // cache key.
            dirname = RecursiveFSTreeView.ConvertSpecial(dirname);

            list = new Dirs();
            DirectoryInfo dir = new DirectoryInfo(dirname);
            DirectoryInfo[] dirs = new DirectoryInfo[0];
            try
            {
                dirs = dir.GetDirectories();                
            }
            catch (UnauthorizedAccessException unaurEx)
            {
                // Access and IO failures also drop this folder from its parent's cached listing;
                // other exceptions only log.
                successfully = false;
                RemoveDirFromCache(dirname);
                SysLog.Warn(unaurEx, "Unauthorized Access to folder [{0}]", dirname);
            }
            catch (IOException ioEx)
            {
                successfully = false;
                RemoveDirFromCache(dirname);
                SysLog.Warn(ioEx, "IO Exception to folder [{0}]", dirname);
            }
            catch (Exception ex)
            {
                successfully = false;
                SysLog.Error(ex, "Error getting directories");
            }            

            // As with file listings, only network drives turn a failed read into an exception.
            if (!successfully && drive != null && drive.DriveType == DriveType.Network)
            {
                throw NetworkDriveException.CantAccessNetworkDrive(drive.Name);
            }
            
            foreach (DirectoryInfo dInfo in dirs)
            {
                // Reparse points such as junctions and mount points are what counts as hidden
                // here, and they are excluded.
                bool hidden = (((int)dInfo.Attributes & (int)FileAttributes.ReparsePoint) > 0);

                //Do not add invalid folders Or hidden folders
                if (dInfo.Name.Trim() != string.Empty && dInfo.Exists && !hidden)
                {
                    try
                    {
                        // The trailing backslash gives each entry the directory form that
                        // GetParentDir and the recursive GetFolderSize calls work with.
                        string folderName = dInfo.FullName + "\\";
                        list.list.Add(folderName);
                    }
                    catch (Exception e)
                    {
                        SysLog.Error(e, "Unable to cache folder info for [{0}]", dirname);
                    }
                }
            }

            // Stored even after a failed listing, so later calls return the empty list without
            // retrying until Refresh.
            cacheDirs[dirname] = list;
            return list;
        }

        /// <summary>
        /// Gets folder information for a path.
        /// </summary>
        /// <param name="path">A path to a file or a folder.</param>
        /// <returns>Folder information if found; otherwise null.</returns>
        public static DriveInformation GetDrive(string path)
        {
            // Maps any path to its drive by root: Path.GetPathRoot("C:\Data\x.txt") gives "C:\",
            // which matches the keys GetDrives registers.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            string name = Path.GetPathRoot(path);
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            DriveInformation drive;
            // Null when the root belongs to a drive type not enumerated since the last Refresh.
            if (!driveNames.TryGetValue(name, out drive))
            {
                return null;
            }

            return drive;
        }

        public static NodeType GetNodeType(string path)
        {
           // Only an exact key match counts as a drive: "C:\" is a drive, while "C:" or any path
           // below a root counts as a folder, as does every path when no drives are registered.
           if(!FileSystemCache.driveNames.ContainsKey(path))
           {
               return NodeType.FolderLocal;
           }

            return NodeType.DriveLocal;
        }

        public static IEnumerable<DriveInformation> GetDrives(DriveType driveType)
        {
            SysLog.Info("Geting drives of type [{0}]", driveType);

            List<DriveInformation> list;
            // A cached type returns a copy of its list, so callers can't alter the cache through
            // the result.
            if (FileSystemCache.drives.TryGetValue(driveType, out list))
            {
                SysLog.Info("Geting from cache [{0}]. Count = [{1}]", driveType, list.Count);
                return list.ToArray();
            }

            list = new List<DriveInformation>();

            if (DriveType.Network == driveType)
            {
                SysLog.Debug("Start gettings network drives");

                // Only persistent connections are requested, so mapped drives without persistence
                // never enter the cache.
                const string query =
                    @"SELECT LocalName, RemoteName FROM Win32_NetworkConnection WHERE Persistent = true";

                SysLog.Debug("Executing query [{0}]", query);
                try
                {
                    using (ManagementObjectSearcher mSearcher = new ManagementObjectSearcher(@"root\cimv2", query))
                    {
                        ManagementObjectCollection collection = mSearcher.Get();

                        SysLog.Debug("Successfully");

                        // The dump of all returned properties is built only at debug level; the
                        // collection is enumerated again below for the actual drives.
                        if (SysLog.Log.IsDebugEnabled)
                        {
                            StringBuilder sb = new StringBuilder();
                            foreach (ManagementObject mObj in collection)
                            {
                                foreach (PropertyData data in mObj.Properties)
                                {
                                    sb.AppendLine(string.Format("{0,16} : {1}", data.Name, data.Value));
                                }

                                sb.AppendLine();
                            }

                            string res = sb.ToString();
                            string log = string.IsNullOrEmpty(res) ? "None" : res;

                            SysLog.Debug(string.Format("Found Network Resources: [{0}]", log));
                        }

                        foreach (ManagementObject mObj in collection)
                        {
                            object name = mObj["LocalName"];
                            object remotename = mObj["RemoteName"];

                            if (name != null && remotename != null)
                            {
                                string drive = name.ToString();
                                string uncpath = remotename.ToString();
                                if (!string.IsNullOrEmpty(drive) && !string.IsNullOrEmpty(uncpath))
                                {
                                    // WMI gives names like "Z:"; adding the separator makes them
                                    // "Z:\", matching Path.GetPathRoot results and so GetDrive
                                    // lookups.
                                    if (!drive.EndsWith(Path.DirectorySeparatorChar.ToString()))
                                    {
                                        drive += Path.DirectorySeparatorChar;
                                    }

                                    // A letter already registered is skipped, so driveNames.Add
                                    // cannot throw on a duplicate key.
                                    if (!driveNames.ContainsKey(drive))
                                    {
                                        NetworkDriveInformation nd = new NetworkDriveInformation(drive, uncpath, driveType, true);
                                        list.Add(nd);
                                        driveNames.Add(drive, nd);

                                        if (SysLog.Log.IsDebugEnabled)
                                        {
                                            SysLog.Debug("Found Drive. LocalName = [{0}], RemoteName = [{1}], Persistent = [{2}], Type = [{3}]", nd.Name, nd.RemoteName, nd.IsPersistent, nd.DriveType);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (ManagementException managementEx)
                {
                    // A WMI failure is logged, and the empty or partial list is still cached for
                    // this type below.
                    SysLog.Error(managementEx, "An error occurred while querying for WMI data.");
                }
            }
            else
            {
                DriveInfo[] drvs = DriveInfo.GetDrives();
                foreach (DriveInfo drive in drvs)
                {
                    if (drive.DriveType == driveType)
                    {
                        // Local drives are keyed by DriveInfo.Name, which already ends in a
                        // separator, such as "C:\".
                        DriveInformation nd = new DriveInformation(drive.Name, driveType);
                        list.Add(nd);
                        driveNames.Add(drive.Name, nd);

                        if (SysLog.Log.IsDebugEnabled)
                        {
                            SysLog.Debug("Found Drive. LocalName = [{0}], RemoteName = [{1}], Persistent = [{2}], Type = [{3}]", nd.Name, nd.RemoteName, nd.IsPersistent, nd.DriveType);
                        }
                    }
                }
            }

            // Caching even an empty list means a type with no drives isn't queried again until
            // Refresh.
            drives.Add(driveType, list);
            return list.ToArray();
        }

        /// <summary>
        /// Returns the total bytes of all files under dirname at any depth. Dirs.size caches only
        /// the subfolder part (-1 means not yet computed), and the folder's own file sizes are
        /// added on each call. For a folder whose files sum to 100, with subfolders totalling 30
        /// and 50, size becomes 80 and 180 is returned.
        /// </summary>
        public static long GetFolderSize(string dirname)
        {
            bool success;
            Dirs list = GetCachedFolders(dirname, out success);

            long size = GetFilesSizeOfFolder(dirname);
            if (list.size != -1)
            {
                return list.size + size;
            }

            long totalSize = 0;
            foreach (string dir in list.list)
            {
                long dirSize = GetFolderSize(dir);
                totalSize += dirSize;
            }

            // The list is the object held in cacheDirs, so this assignment caches the subfolder
            // total for later calls.
            list.size = totalSize;
            return list.size + size;
        }
        
        /// <summary>
        /// Gets the last time a file was modified
        /// </summary>
        /// <param name="filename">The file to check</param>
        /// <returns></returns>
        public static DateTime GetFileModificationDate(string filename)
        {
            DateTime modificationTime;
            try
            {
                FileInfo file = new FileInfo(filename);
                // A missing file or a failure reports the current time instead of throwing.
                modificationTime = file.Exists ? file.LastWriteTime : DateTime.Now;
            }
            catch (Exception e)
            {
                SysLog.Error(e, "Error getting filesize at GetFileSize()");
                modificationTime = DateTime.Now;
            }
            return modificationTime;
        }

        /// <summary>
        /// Gets the size of a file
        /// </summary>
        /// <param name="filename">The file to get the size of</param>
        /// <param name="inKb">Whether to return the size in kilobytes</param>
        /// <returns></returns>
        public static long GetFileSize(string filename, bool inKb)
        {
            object obj = cacheFilesSize[filename];
            if (obj != null)
            {
                // Dividing in decimal and then casting truncates, so 1536 bytes give 1 kB and 1023
                // bytes give 0.
                return inKb ? (long)((decimal)(long)obj / 1024) : (long)obj;
            }

            long size;
            try
            {
                FileInfo file = new FileInfo(filename);
                size = file.Exists ? file.Length : 0;
            }
            catch (Exception e)
            {
                SysLog.Error(e, "Error getting filesize for [{0}]", filename);
                size = 0;
            }

            // Missing or unreadable files are cached as 0 bytes and not retried until Refresh.
            cacheFilesSize[filename] = size;

            if (inKb)
            {
                return (long)((decimal)size / 1024);
            }

            return size;
        }

        public static long GetFilesSizeOfFolder(string dirname)
        {
            // Uses the drive-less overload, so no network checks run and a failure just caches an
            // empty list.
            Files list = GetCachedFiles(dirname);
            return list.size;
        }

        #region Nested items Classes
        /// <summary>
        /// Similar to the .NET FileInfo class, but much smaller and lightweight
        /// </summary>
        public class CalculatedPath
        {
            /// <summary>
            /// If the path represents a directory
            /// </summary>
            public bool IsDir;

            /// <summary>
            /// The path 
            /// </summary>
            public string path;

            /// <summary>
            /// The size of the path
            /// </summary>
            public long size = -1;
        }

        internal class Dirs
        {
            /// <summary>
            /// Subfolder paths, each with a trailing backslash; size stays -1 until GetFolderSize
            /// fills in the subfolder total.
            /// </summary>
            public StringCollection list = new StringCollection();
            public long size = -1;
        }

        internal class Files
        {
            /// <summary>
            /// The size holds the summed file lengths once GetCachedFiles fills the entry; -1
            /// appears only on a fresh instance.
            /// </summary>
            public SmallFileInfo[] list;
            public long size = -1;
        }
        #endregion
    }
}
