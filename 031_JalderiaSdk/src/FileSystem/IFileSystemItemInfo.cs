/*
 * Holds the members that file and directory views share: attributes, the creation, access and
 * write times in both local and UTC form, the extension, and the move and delete operations.
 */
using System;
using System.IO;

namespace Jalderia.Sdk.FileSystem
{
    public interface IFileSystemItemInfo : ILocationItemInfo
    {
        // Properties

        FileAttributes Attributes { get; }
        DateTime CreationTime { get; }
        DateTime CreationTimeUtc { get; }
        DateTime LastAccessTime { get; }
        DateTime LastAccessTimeUtc { get; }
        DateTime LastWriteTime { get; }
        DateTime LastWriteTimeUtc { get; }
        string Extension { get; }

        // Methods

        void MoveTo(string destFileName);
        /// <summary>
        /// Both the file and the directory views inherit this member, so file views also receive
        /// the recursive flag.
        /// </summary>
        void Delete(bool recursive);
    }
}
