/*
 * Checks whether a file exists, allowing `*` and `?` wildcards in the file-name part, by listing
 * the parent directory through AlphaFS. Only entries that are neither directories nor devices
 * count. The `IsFile` attribute test serves as the listing's inclusion filter.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Alphaleonis.Win32.Filesystem;

namespace DorbeVex.Client.Library.Tools
{
    public static class FileEx
    {
        public static bool ExistsEx(string path)
        {
            if (String.IsNullOrEmpty(path)) return false;
            string directoryPath = Path.GetDirectoryName(path);
            // A missing parent directory returns false for local paths but throws for UNC paths.
            if (!Directory.Exists(directoryPath)) 
            {
                if (Path.IsUncPath(path))
                    throw new System.IO.FileNotFoundException("Path does not exist: \"" + directoryPath + "\". Is this a valid UNC path for a shared directory location to check the existence for?");
                else
                    return false;
            }
            Regex wildcardMatchRegex = null;
            string fileName = Path.GetFileName(path);
            // Wildcards become an anchored, case-insensitive regex: "log?.txt" becomes
            // `^log.\.txt$`.
            if (fileName.Contains('*') || fileName.Contains('?'))
                wildcardMatchRegex = new Regex(String.Format(CultureInfo.InvariantCulture, @"^{0}$", Regex.Escape(fileName).Replace(@"\*", @".*").Replace(@"\?", @".")), RegexOptions.Compiled | RegexOptions.IgnoreCase);
            var filters = new DirectoryEnumerationFilters
            {
                InclusionFilter = c => IsFile(c.Attributes) && (wildcardMatchRegex == null ? String.Compare(c.FileName, fileName, StringComparison.OrdinalIgnoreCase) == 0 : wildcardMatchRegex.IsMatch(c.FileName))
            };
            // The result is the first matching entry's `Exists`, or false when nothing matches.
            return Directory.EnumerateFileSystemEntryInfos<FileSystemInfo>(directoryPath, filters).OfType<FileInfo>().FirstOrDefault()?.Exists ?? false;
        }

        public static bool IsFile(this System.IO.FileAttributes fileAttributes)
        {
            return (fileAttributes & System.IO.FileAttributes.Directory) != System.IO.FileAttributes.Directory && (fileAttributes & System.IO.FileAttributes.Device) != System.IO.FileAttributes.Device;
        }

        public static bool IsFile(this FileSystemInfo fileSystemInfo)
        {
            return IsFile(fileSystemInfo.EntryInfo.Attributes);
        }
    }
}
