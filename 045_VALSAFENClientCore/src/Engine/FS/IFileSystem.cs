using System.Collections.Generic;
using System.IO;
using VALSAFEN.Client.Core.Engine.Events;

namespace VALSAFEN.Client.Core.Engine.FS
{
    /// <summary>
    /// File system abstraction so the engine can run against other file sources.
    /// </summary>
    public interface IFileSystem
    {
        /// <summary>
        /// Errors go to errorHandler instead of being thrown, so enumeration carries on past files
        /// it cannot read.
        /// </summary>
        IEnumerable<FileEntry> EnumerateFiles(string folder, string searchPattern, SearchOption option,
            IFileErrorListener errorHandler);

        FileEntry GetFileEntry(string file);
        FileEntry GetFolderEntry(string folder);
        /// <summary>
        /// isAsync asks for a stream opened for asynchronous reads. The caller disposes the stream.
        /// </summary>
        Stream OpenRead(string file, bool isAsync = false);
        Stream OpenWrite(string file);
        void MoveFile(string sourceFileName, string destFileName);
        void DeleteFile(string fileName);
        bool DirectoryExists(string path);
        bool FileExists(string path);
        void CreateDirectory(string path);
        /// <summary>
        /// Returns the actual path behind the entry.
        /// </summary>
        string GetRealPath(FileSystemInfo entry);
    }
}
