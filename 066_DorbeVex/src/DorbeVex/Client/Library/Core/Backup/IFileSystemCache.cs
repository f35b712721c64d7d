/*
 * Answers file-system queries: the node type and drive of a path, listings of files, dirs, drives
 * and special folders, and size totals. Most listings take a flag for applying fileset exclusions,
 * and it defaults to true.
 */
using System.Collections.Generic;
using Integration.PInvoke.FileSystemProvider;

namespace DorbeVex.Client.Library.Core.Backup
{
    public interface IFileSystemCache
    {
        IEnumerable<string> GetSpecialFolders(bool useFilesetExclusions = true);

        void Refresh();

        Drive GetDrive(string path);

        NodeType GetNodeType(string path);

        IEnumerable<Drive> GetDrives(System.IO.DriveType driveType, bool useFilesetExclusions = true);

        /// <summary>
        /// Here the caller passes the exclusion test as a predicate, not the boolean flag the
        /// listing methods take.
        /// </summary>
        long GetFolderSize(string dir, System.Func<string, bool> isInExclusions);

        long GetFileSize(string filePath, bool inKb);

        long GetFilesSizeOfFolder(string dirname);

        IEnumerable<SmallFileInfo> GetFiles(string dirname, bool useFilesetExclusions = true);

        IEnumerable<string> GetDirs(string dirname, bool useFilesetExclusions = true);
    }
}
