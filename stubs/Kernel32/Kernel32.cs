// Stands for the kernel32 FindFirstFile/FindNextFile wrapper that CalnoNo's DriveInformation
// (TreeView/FSProviders) imports from DorbeVex.Library.TreeView.FSProviders. kernel32 is Windows
// only; this hands the search on to System.IO: the "\\?\" prefix and the "\*" pattern are taken
// off, backslashes become the platform separator, and the entries come back as Windows lists
// them, "." and ".." first.
using System;
using System.Collections.Generic;
using System.IO;

namespace DorbeVex.Library.TreeView.FSProviders
{
    public static class Kernel32
    {
        public struct WIN32_FIND_DATA
        {
            public FileAttributes dwFileAttributes;
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            public string cFileName;
        }

        public sealed class SafeFindHandle : IDisposable
        {
            internal readonly Queue<WIN32_FIND_DATA> Entries;

            internal SafeFindHandle(Queue<WIN32_FIND_DATA> entries)
            {
                Entries = entries;
            }

            public bool IsInvalid { get { return Entries == null; } }

            public void Dispose()
            {
            }
        }

        public static SafeFindHandle FindFirstFile(string fileName, out WIN32_FIND_DATA findFileData)
        {
            string folder = fileName;
            if (folder.StartsWith(@"\\?\")) folder = folder.Substring(4);
            if (folder.EndsWith(@"\*")) folder = folder.Substring(0, folder.Length - 2);
            folder = folder.Replace('\\', Path.DirectorySeparatorChar);

            findFileData = new WIN32_FIND_DATA();
            DirectoryInfo directory = new DirectoryInfo(folder);
            if (!directory.Exists) return new SafeFindHandle(null);

            Queue<WIN32_FIND_DATA> entries = new Queue<WIN32_FIND_DATA>();
            entries.Enqueue(new WIN32_FIND_DATA { cFileName = ".", dwFileAttributes = FileAttributes.Directory });
            entries.Enqueue(new WIN32_FIND_DATA { cFileName = "..", dwFileAttributes = FileAttributes.Directory });
            try
            {
                foreach (FileSystemInfo info in directory.GetFileSystemInfos())
                {
                    long length = info is FileInfo ? ((FileInfo)info).Length : 0;
                    entries.Enqueue(new WIN32_FIND_DATA
                    {
                        cFileName = info.Name,
                        dwFileAttributes = info.Attributes,
                        nFileSizeHigh = (uint)(length >> 32),
                        nFileSizeLow = (uint)(length & 0xFFFFFFFF)
                    });
                }
            }
            catch (UnauthorizedAccessException)
            {
                return new SafeFindHandle(null);
            }

            SafeFindHandle handle = new SafeFindHandle(entries);
            FindNextFile(handle, out findFileData);
            return handle;
        }

        public static bool FindNextFile(SafeFindHandle hFindFile, out WIN32_FIND_DATA lpFindFileData)
        {
            lpFindFileData = new WIN32_FIND_DATA();
            if (hFindFile.IsInvalid || hFindFile.Entries.Count == 0) return false;
            lpFindFileData = hFindFile.Entries.Dequeue();
            return true;
        }
    }
}
