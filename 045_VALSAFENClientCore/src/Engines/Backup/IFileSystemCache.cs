/*
 * A cached view of the file system for the backup tree that is refreshed explicitly. It answers
 * questions about drives, node types, sizes, files and folders.
 */
using System;
using System.Collections.Generic;
using FileSystemProvider = Integration.PInvoke.FileSystemProvider;
using Integration.PInvoke.FileSystemProvider;
using VALSAFEN.Client.Core.Engines.Tools;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public interface IFileSystemCache
    {
        IEnumerable<string> GetSpecialFolders(bool useFilesetExclusions = true);

        void Refresh();

        FileSystemProvider.Drive GetDrive(string path);

        NodeType GetNodeType(string path);

        IEnumerable<FileSystemProvider.Drive> GetDrives(System.IO.DriveType driveType, bool useFilesetExclusions = true);

        /// <summary>
        /// Exclusion here is a caller-supplied predicate on paths, not the useFilesetExclusions
        /// flag that the listing methods use.
        /// </summary>
        long GetFolderSize(string dir, Func<string, bool> isInExclusions);

        /// <summary>
        /// Returns a long. inKb is false by default and selects the unit of the result.
        /// </summary>
        long GetFileSize(string filePath, bool inKb = false);
        
        long GetFilesSizeOfFolder(string dirname);

        IEnumerable<SmallFileInfo> GetFiles(string dirname, bool useFilesetExclusions = true);

        IEnumerable<string> GetDirs(string dirname, bool useFilesetExclusions = true);
    }
}
