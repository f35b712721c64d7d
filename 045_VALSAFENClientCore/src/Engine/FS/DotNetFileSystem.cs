/*
 * Gives file system access on System.IO: it lists one folder's entries as FileEntry values,
 * sending failures to an error listener instead of throwing, and it opens, moves, deletes and
 * checks files and folders. Each entry is built from the full path, a size, the UTC last write
 * time and the attributes; folders get size 0. Reparse points are left out of listings. The stream
 * and file operations are virtual, so a subclass can replace them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using VALSAFEN.Client.Core.Engine.Events;
using Operations;

namespace VALSAFEN.Client.Core.Engine.FS
{
    public class DotNetFileSystem : IFileSystem
    {
        #region Factory methods

        /// <summary>
        /// Work is split into stages held in locals because C# forbids yield return inside a try
        /// that has a catch. A missing or unreadable folder is reported and gives an empty
        /// sequence.
        /// </summary>
        public IEnumerable<FileEntry> EnumerateFiles(string folder, string searchPattern, SearchOption option, IFileErrorListener errorHandler)
        {
            DirectoryInfo dir;
            try
            {
                dir = new DirectoryInfo(folder);
                if (!dir.Exists)
                {
                    throw new DirectoryNotFoundException("Directory not found.");
                }
            }
            catch (Exception exception)
            {
                errorHandler.OnFailed(folder, exception);
                yield break;
            }
            IEnumerable<FileSystemInfo> dirInfos;
            try
            {
                dirInfos = dir.EnumerateFileSystemInfos(searchPattern, option);
                // Any starts the lazy enumeration, so access errors on the folder itself surface
                // inside this try; the result is not used.
                bool dunmmie = dirInfos.Any();
            }
            catch (Exception e)
            {
                errorHandler.OnFailed(dir.FullName, e);
                yield break;
            }

            FileSystemInfo[] dirEntries;
            try
            {
                // ToArray reads the whole listing here, so an error partway through is caught; the
                // whole folder is then reported and skipped.
                dirEntries = dirInfos.ToArray();
            }
            catch (Exception e)
            {
                errorHandler.OnFailed(dir.FullName, e);
                yield break;
            }

            foreach (var entryInfo in dirEntries)
            {
                FileEntry entry;
                try
                {
                    // Reading Length can throw, for example if the file is gone by now; such an
                    // entry is reported under its combined path and skipped, while the rest are
                    // still returned.
                    long size = ((entryInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                                    ? 0L
                                    : ((FileInfo) entryInfo).Length;
                    entry = ToEntry(entryInfo, size);
                }
                catch (Exception exception)
                {
                    errorHandler.OnFailed(Path.Combine(dir.FullName, entryInfo.Name), exception);
                    continue;
                }
                // Symbolic links and junctions are never returned, so recursive walks built on
                // this method don't follow them.
                if (!entry.Attributes.HasFlag(FileAttributes.ReparsePoint))
                    yield return entry;
            }
        }

        /// <summary>
        /// Returns true only for an entry that is both a reparse point and a directory and whose
        /// full name contains the path that GetRealPath returns.
        /// </summary>
        protected bool IsCyclicReparsePoint(FileSystemInfo info, FileEntry entry)
        {
            bool isCyclic = false;
            if (entry.Attributes.HasFlag(FileAttributes.ReparsePoint) &&
                entry.Attributes.HasFlag(FileAttributes.Directory))
            {
                //check if target is in source folder. If so then it is cyclic.
                string target = GetRealPath(info);
                if (info.FullName.Contains(target))
                    isCyclic = true;
            }
            return isCyclic;
        }

        /// <summary>
        /// Unlike EnumerateFiles, a missing file throws FileNotFoundException to the caller instead
        /// of being reported.
        /// </summary>
        public FileEntry GetFileEntry(string file)
        {
            var fileInfo = new FileInfo(file);
            if (!fileInfo.Exists)
            {
                throw new FileNotFoundException("File not found.");
            }

            return ToEntry(fileInfo, fileInfo.Length);
        }

        public FileEntry GetFolderEntry(string folder)
        {
            var directoryInfo = new DirectoryInfo(folder);
            if (!directoryInfo.Exists)
            {
                throw new DirectoryNotFoundException("Directory not found.");
            }

            return ToEntry(directoryInfo, 0L);
        }
        #endregion

        #region Implementation of IFileSystem

        /// <summary>
        /// FileShare.None makes the open fail while another handle holds the file and blocks other
        /// opens while this stream lives; the buffer is 256 KB. Only an IOException is wrapped as
        /// FileAccessException with the path, so exceptions of other kinds, such as
        /// UnauthorizedAccessException, pass through unwrapped.
        /// </summary>
        public virtual Stream OpenRead(string file, bool isAsync = false)
        {
            var options = FileOptions.SequentialScan;
            if (isAsync)
            {
                options |= FileOptions.Asynchronous;
            }
            try
            {
                return new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None, 256*1024, options);
            }
            catch (IOException ex)
            {
                throw new FileAccessException(file, "Could not open file.", ex);
            }
        }

        /// <summary>
        /// File.OpenWrite creates a missing file but doesn't truncate an existing one, so a shorter
        /// write leaves old trailing bytes.
        /// </summary>
        public virtual Stream OpenWrite(string file)
        {
            return File.OpenWrite(file);
        }

        public virtual void MoveFile(string sourceFileName, string destFileName)
        {
            Guard.AgainstNullOrEmpty(sourceFileName, "sourceFileName");
            Guard.AgainstNullOrEmpty(destFileName, nameof(destFileName));

            // File.Move throws if the destination already exists.
            File.Move(sourceFileName, destFileName);
        }

        public virtual void DeleteFile(string fileName)
        {
            Guard.AgainstNullOrEmpty(fileName, "fileName");

            // File.Delete doesn't throw when the file is already absent.
            File.Delete(fileName);
        }

        public virtual bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public virtual bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public virtual void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        #endregion

        private static FileEntry ToEntry(FileSystemInfo entryInfo, long size)
        {
            return new FileEntry(entryInfo.FullName, size, entryInfo.LastWriteTimeUtc, entryInfo.Attributes);
        }

        /// <summary>
        /// Returns FullName unchanged, without resolving any link target.
        /// </summary>
        public string GetRealPath(FileSystemInfo entry)
        {
            return entry.FullName;
        }
    }
}
