using System.Collections.Generic;
using System.IO;
using DorbeVex.Client.Library.Core.Backup;
using Integration.PInvoke.FileSystemProvider;

namespace DorbeVex.Client.Library.Core
{
    /// <summary>
    /// Represents file system provider.
    /// Provides information about file system (folders, files, drives and their sizes, etc.). 
    /// Is also responsible for skipping those folders and files that do not need to be backed up. 
    /// The folders and files are chosen according to current fileset.
    /// </summary>
    public interface IFileSystemProvider
    {
        /// <summary>
        /// Listing methods apply fileset exclusions unless false is passed.
        /// </summary>
        IEnumerable<string> GetSpecialFolders(bool useFilesetExclusions = true);

        IEnumerable<Drive> GetDrives(DriveType driveType, bool useFilesetExclusions = true);

        /// <summary>
        /// Errors are swallowed, so an unreadable path returns incomplete results instead of
        /// throwing.
        /// </summary>
        IEnumerable<string> GetFoldersSwallowExceptions(string path, bool useFilesetExclusions = true);

        IEnumerable<SmallFileInfo> GetFilesSwallowExceptions(string path, bool useFilesetExclusions = true);

        NodeType GetNodeType(string path);

        /// <summary>
        /// Reports whether the path has subfolders.
        /// </summary>
        bool HasFolders(string path);
    }
}
