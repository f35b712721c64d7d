/*
 * Checks whether a file exists by listing its parent folder with AlphaFS and comparing names
 * without regard to case, instead of probing the path directly. ExistsExWithCache keeps the file
 * names of the last folder it listed, so later queries in that folder are answered from the set,
 * and a query in another folder rebuilds it. ExistsEx keeps no state and also accepts * and ?
 * wildcards in the file name. A missing folder gives false, except for a UNC path, where
 * FileNotFoundException is thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Alphaleonis.Win32.Filesystem;
using Directory = Alphaleonis.Win32.Filesystem.Directory;
using File = Alphaleonis.Win32.Filesystem.File;
using FileInfo = Alphaleonis.Win32.Filesystem.FileInfo;
using FileSystemInfo = Alphaleonis.Win32.Filesystem.FileSystemInfo;
using Path = Alphaleonis.Win32.Filesystem.Path;
namespace DorbeVex.Client.Library.Tools
{
    /// <summary>
    /// This class is not thread safe,
    /// use it in local scope if you need it in a multithreading environment
    /// </summary>
    public class FileExistsChecker
    {
        /// <summary>
        /// Names of the files in cachedFolderPath. It ignores case so lookups agree with the name
        /// comparisons used during enumeration.
        /// </summary>
        private readonly HashSet<string> folderFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Null means the cache holds no folder yet. The folder of each query is compared against
        /// it.
        /// </summary>
        private string cachedFolderPath;

        public FileExistsChecker()
        {
        }

        public virtual bool ExistsExWithCache(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            var folderPath = Path.GetDirectoryName(path);

            var isSame = string.Compare(cachedFolderPath, folderPath, StringComparison.OrdinalIgnoreCase) == 0;
            // When the folder matches, no disk access happens, so files created or deleted since
            // the last listing are not seen.
            return isSame ? folderFiles.Contains(Path.GetFileName(path)) : ExistsWithCacheUpdate(path, folderPath);
        }

        protected virtual bool ExistsWithCacheUpdate(string path, string folderPath)
        {
            // The cache is cleared before anything can fail or return. A missing folder or an
            // exception during enumeration therefore leaves an empty cache, not stale names tied
            // to the old folder.
            cachedFolderPath = null;

            folderFiles.Clear();

            if (!Directory.Exists(folderPath))
            {
                if (Path.IsUncPath(path))
                    throw new FileNotFoundException(folderPath + " (Network service might be down / shares are up to date?)");
                return false;
            }

            var fName = Path.GetFileName(path);
            var filters = new DirectoryEnumerationFilters
            {
                InclusionFilter = c =>
                {
                    if (!IsFile(c.Attributes))
                        return false;
                    // Every file entry is recorded, whether or not it matches. Only the return
                    // value decides what the enumeration yields.
                    folderFiles.Add(c.FileName);
                    return string.Compare(c.FileName, fName, StringComparison.OrdinalIgnoreCase) == 0;
                }
            };

            // ToArray forces enumeration of the whole folder, so the filter runs for every entry
            // and the set is complete, not cut off at the first match.
            var files = Directory.EnumerateFileSystemEntryInfos<FileSystemInfo>(folderPath, filters).OfType<FileInfo>()
                .ToArray();

            var fileInfo = files.FirstOrDefault();
            // Set only after a full listing, so a cache hit never sees a partial set.
            cachedFolderPath = folderPath;
            return fileInfo?.Exists ?? false;
        }

        public static bool ExistsEx(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            var folderPath = Path.GetDirectoryName(path);

            if (!Directory.Exists(folderPath))
            {
                if (Path.IsUncPath(path))
                    throw new FileNotFoundException(folderPath + " (Network service might be down / shares are up to date?)");

                return false;
            }

            Regex exPattern = null;
            var fName = Path.GetFileName(path);
            if (fName.Contains('*') || fName.Contains('?'))
            {
                // For example, "log?.*" escapes to "log\?\.\*" and becomes "\Alog.\..*\z", which
                // matches "log1.txt". The anchors force the whole name to match.
                exPattern = new Regex(string.Format(CultureInfo.InvariantCulture, @"\A{0}\z",
                            Regex.Escape(fName).Replace(@"\*", ".*").Replace(@"\?", ".")),
                    RegexOptions.Compiled | RegexOptions.IgnoreCase);
            }

            var filters = new DirectoryEnumerationFilters
            {
                InclusionFilter = c =>
                {
                    if (!IsFile(c.Attributes))
                        return false;

                   return exPattern == null
    ? string.Compare(c.FileName, fName, StringComparison.OrdinalIgnoreCase) == 0
    : exPattern.IsMatch(c.FileName);
                }
            };

            // FirstOrDefault stops the enumeration at the first matching file.
            var fileInfo = Directory.EnumerateFileSystemEntryInfos<FileSystemInfo>(folderPath, filters).OfType<FileInfo>().FirstOrDefault();
            return fileInfo?.Exists ?? false;
        }

        /// <summary>
        /// Only directories and devices are excluded. Hidden, system or reparse-point entries still
        /// count as files.
        /// </summary>
        public static bool IsFile(FileAttributes fileAttributes) => 
            !fileAttributes.HasFlag(FileAttributes.Directory) && !fileAttributes.HasFlag(FileAttributes.Device);

        public static bool IsFile(FileSystemInfo fileSystemInfo) => IsFile(fileSystemInfo.EntryInfo.Attributes);
    }
}
