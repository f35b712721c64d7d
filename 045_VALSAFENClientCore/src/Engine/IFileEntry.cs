/*
 * Read-only view of a file system entry: its path, length, UTC timestamps, folder-or-file flags
 * and attributes, with a per-attribute test.
 */
using System.IO;

namespace VALSAFEN.Client.Core.Engine
{
    public interface IFileEntry
    {
        string Path { get; }
        long Length { get; }
        System.DateTime CreatedUtc { get; }
        System.DateTime ModifiedUtc { get; }
        bool IsFolder { get; }
        bool IsFile { get; }
        bool Is (FileAttributes attribute);
        FileAttributes Attributes { get; }
    }
}
