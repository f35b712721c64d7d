/*
 * Reads the file system for the backup tree. It returns special folders, drives by type,
 * subfolders, files and network shares for an account, and it answers node-type and has-subfolders
 * questions.
 */
using System.Collections.Generic;
using System.IO;
using VALSAFEN.Client.Core.Engines.Tools;
using DorbeVex.ObraLio.Contracts;
using Integration.PInvoke.FileSystemProvider;

namespace VALSAFEN.Client.Core.Engines.Backup.FileSystem
{
    public interface IFileSystemProvider
    {
        IEnumerable<string> GetSpecialFolders(bool useFilesetExclusions = true);

        IEnumerable<global::Integration.PInvoke.FileSystemProvider.Drive> GetDrives(DriveType driveType, bool useFilesetExclusions = true);

        /// <summary>
        /// Listing methods take useFilesetExclusions, which is true by default, so callers get
        /// filtered results unless they pass false.
        /// </summary>
        IEnumerable<string> GetFoldersSwallowExceptions(string path, bool useFilesetExclusions = true);

        IEnumerable<SmallFileInfo> GetFilesSwallowExceptions(string path, bool useFilesetExclusions = true);

        NodeType GetNodeType(string path);

        bool HasFolders(string path);

        IEnumerable<NetShare> GetSharesForAccount(string accountLogin, bool useFilesetExclusions = true);
    }
}
