/*
 * Defines a directory view that joins the file-system item and location contracts. It adds
 * navigation to its Parent, lazy enumeration of child directories and files with an optional
 * search pattern and SearchOption depth, and creation of subdirectories.
 */
using System.Collections.Generic;
using System.IO;

namespace Jalderia.Sdk.FileSystem
{
    public interface IDirectoryInfo : IFileSystemItemInfo, ILocationItemInfo
    {
        // Properties

        IDirectoryInfo Parent { get; }

        // Methods

        IEnumerable<IDirectoryInfo> EnumerateDirectories();
        IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern);
        IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern, SearchOption searchOption);

        IEnumerable<IFileInfo> EnumerateFiles();
        IEnumerable<IFileInfo> EnumerateFiles(string searchPattern);
        IEnumerable<IFileInfo> EnumerateFiles(string searchPattern, SearchOption searchOption);

        IDirectoryInfo CreateSubdirectory(string path);
    }
}
