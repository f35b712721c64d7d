// Stands for AlphaFS (Alphaleonis.Win32.Filesystem, NuGet AlphaFS 2.1.3): the members of Path, File,
// Directory, FileInfo, DirectoryInfo, FileSystemInfo and DriveInfo, the enumeration filters, the link
// targets and the copy results that the code calls. AlphaFS wraps kernel32 and fails at run time under
// Mono, so each member here hands on to System.IO, which does that work on this machine. Long-path
// prefixes (\\?\) are not needed by System.IO: GetLongPath gives the path back as it is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;

namespace Alphaleonis.Win32.Filesystem
{
    public static class Path
    {
        public const string LongPathPrefix = @"\\?\";
        public const string LongPathUncPrefix = @"\\?\UNC\";
        public const string UncPrefix = @"\\";

        public static readonly char DirectorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
        public static readonly char AltDirectorySeparatorChar = System.IO.Path.AltDirectorySeparatorChar;
        public static readonly char VolumeSeparatorChar = ':';

        public static string Combine(params string[] paths) => System.IO.Path.Combine(paths);

        public static string GetFileName(string path) => System.IO.Path.GetFileName(path);

        public static string GetFileNameWithoutExtension(string path) => System.IO.Path.GetFileNameWithoutExtension(path);

        public static string GetDirectoryName(string path) => System.IO.Path.GetDirectoryName(path);

        public static string GetExtension(string path) => System.IO.Path.GetExtension(path);

        public static string ChangeExtension(string path, string extension) => System.IO.Path.ChangeExtension(path, extension);

        public static string GetFullPath(string path) => System.IO.Path.GetFullPath(GetRegularPath(path));

        public static string GetPathRoot(string path) => System.IO.Path.GetPathRoot(GetRegularPath(path));

        public static bool IsPathRooted(string path) => System.IO.Path.IsPathRooted(path);

        public static string GetTempPath() => System.IO.Path.GetTempPath();

        public static char[] GetInvalidFileNameChars() => System.IO.Path.GetInvalidFileNameChars();

        /// <summary>System.IO takes paths of any length here, so the path is given back unprefixed.</summary>
        public static string GetLongPath(string path) => GetRegularPath(path);

        public static string GetRegularPath(string path)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));
            if (path.StartsWith(LongPathUncPrefix, StringComparison.OrdinalIgnoreCase))
                return UncPrefix + path.Substring(LongPathUncPrefix.Length);
            return path.StartsWith(LongPathPrefix, StringComparison.Ordinal) ? path.Substring(LongPathPrefix.Length) : path;
        }

        public static bool IsLongPath(string path) => path != null && path.StartsWith(LongPathPrefix, StringComparison.Ordinal);

        public static bool IsUncPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            if (path.StartsWith(LongPathUncPrefix, StringComparison.OrdinalIgnoreCase))
                return true;
            return !IsLongPath(path) && (path.StartsWith(UncPrefix, StringComparison.Ordinal) || path.StartsWith("//", StringComparison.Ordinal));
        }
    }

    public static class File
    {
        public static bool Exists(string path) => path != null && System.IO.File.Exists(Path.GetRegularPath(path));

        public static void Delete(string path) => System.IO.File.Delete(Path.GetRegularPath(path));

        public static void Delete(string path, bool ignoreReadOnly)
        {
            path = Path.GetRegularPath(path);
            if (ignoreReadOnly && System.IO.File.Exists(path))
                System.IO.File.SetAttributes(path, System.IO.File.GetAttributes(path) & ~FileAttributes.ReadOnly);
            System.IO.File.Delete(path);
        }

        public static void Move(string sourcePath, string destinationPath) => System.IO.File.Move(Path.GetRegularPath(sourcePath), Path.GetRegularPath(destinationPath));

        public static void Copy(string sourcePath, string destinationPath) => System.IO.File.Copy(Path.GetRegularPath(sourcePath), Path.GetRegularPath(destinationPath));

        public static void Copy(string sourcePath, string destinationPath, bool overwrite) => System.IO.File.Copy(Path.GetRegularPath(sourcePath), Path.GetRegularPath(destinationPath), overwrite);

        /// <summary>
        /// Copies in chunks, reporting each chunk to the progress handler; a Cancel or Stop answer ends
        /// the copy with IsCanceled set and the partial target removed. The target is replaced only when
        /// CopyOptions.FailIfExists is not given.
        /// </summary>
        public static CopyMoveResult Copy(string sourcePath, string destinationPath, CopyOptions copyOptions, bool preserveDates, CopyMoveProgressRoutine progressHandler, object userProgressData)
        {
            sourcePath = Path.GetRegularPath(sourcePath);
            destinationPath = Path.GetRegularPath(destinationPath);
            var result = new CopyMoveResult(sourcePath, destinationPath);
            var overwrite = (copyOptions & CopyOptions.FailIfExists) == 0;
            if (!overwrite && System.IO.File.Exists(destinationPath))
                throw new IOException("(80) The file exists: [" + destinationPath + "]");

            using (var source = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                var total = source.Length;
                var buffer = new byte[1024 * 1024];
                long done = 0;
                using (var target = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    if (progressHandler != null && Stopped(progressHandler(total, 0, total, 0, 1, CopyMoveProgressCallbackReason.StreamSwitch, userProgressData)))
                        result.IsCanceled = true;
                    int read;
                    while (!result.IsCanceled && (read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        target.Write(buffer, 0, read);
                        done += read;
                        if (progressHandler != null && Stopped(progressHandler(total, done, total, done, 1, CopyMoveProgressCallbackReason.ChunkFinished, userProgressData)))
                            result.IsCanceled = true;
                    }
                }
                if (result.IsCanceled)
                {
                    System.IO.File.Delete(destinationPath);
                    result.ErrorCode = 1235;
                    result.ErrorMessage = "The request was aborted.";
                    return result;
                }
                result.TotalBytes = done;
                result.TotalFiles = 1;
            }
            if (preserveDates)
            {
                System.IO.File.SetCreationTimeUtc(destinationPath, System.IO.File.GetCreationTimeUtc(sourcePath));
                System.IO.File.SetLastWriteTimeUtc(destinationPath, System.IO.File.GetLastWriteTimeUtc(sourcePath));
            }
            return result;
        }

        private static bool Stopped(CopyMoveProgressResult answer) => answer == CopyMoveProgressResult.Cancel || answer == CopyMoveProgressResult.Stop;

        public static FileStream Open(string path, FileMode mode) => System.IO.File.Open(Path.GetRegularPath(path), mode);

        public static FileStream Open(string path, FileMode mode, FileAccess access) => System.IO.File.Open(Path.GetRegularPath(path), mode, access);

        public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share) => System.IO.File.Open(Path.GetRegularPath(path), mode, access, share);

        public static FileStream OpenRead(string path) => System.IO.File.OpenRead(Path.GetRegularPath(path));

        public static FileStream OpenWrite(string path) => System.IO.File.OpenWrite(Path.GetRegularPath(path));

        public static StreamReader OpenText(string path) => System.IO.File.OpenText(Path.GetRegularPath(path));

        public static FileStream Create(string path) => System.IO.File.Create(Path.GetRegularPath(path));

        public static StreamWriter CreateText(string path) => System.IO.File.CreateText(Path.GetRegularPath(path));

        public static StreamWriter AppendText(string path) => System.IO.File.AppendText(Path.GetRegularPath(path));

        public static string[] ReadAllLines(string path) => System.IO.File.ReadAllLines(Path.GetRegularPath(path));

        public static FileAttributes GetAttributes(string path) => System.IO.File.GetAttributes(Path.GetRegularPath(path));

        public static void SetAttributes(string path, FileAttributes fileAttributes) => System.IO.File.SetAttributes(Path.GetRegularPath(path), fileAttributes);

        public static DateTime GetLastWriteTime(string path) => System.IO.File.GetLastWriteTime(Path.GetRegularPath(path));

        public static DateTime GetLastWriteTimeUtc(string path) => System.IO.File.GetLastWriteTimeUtc(Path.GetRegularPath(path));

        public static void SetLastWriteTime(string path, DateTime lastWriteTime) => System.IO.File.SetLastWriteTime(Path.GetRegularPath(path), lastWriteTime);

        public static FileSystemEntryInfo GetFileSystemEntryInfo(string path)
        {
            var info = new System.IO.FileInfo(Path.GetRegularPath(path));
            if (!info.Exists)
                throw new FileNotFoundException("(2) The system cannot find the file specified: [" + path + "]", path);
            return new FileSystemEntryInfo(info);
        }

        public static LinkTargetInfo GetLinkTargetInfo(string path) => LinkTargetInfo.Read(path);
    }

    public static class Directory
    {
        public static bool Exists(string path) => path != null && System.IO.Directory.Exists(Path.GetRegularPath(path));

        public static DirectoryInfo CreateDirectory(string path) => new DirectoryInfo(System.IO.Directory.CreateDirectory(Path.GetRegularPath(path)));

        public static void Delete(string path) => System.IO.Directory.Delete(Path.GetRegularPath(path));

        public static void Delete(string path, bool recursive) => System.IO.Directory.Delete(Path.GetRegularPath(path), recursive);

        public static void Move(string sourcePath, string destinationPath) => System.IO.Directory.Move(Path.GetRegularPath(sourcePath), Path.GetRegularPath(destinationPath));

        public static DirectoryInfo GetParent(string path)
        {
            var parent = System.IO.Directory.GetParent(Path.GetRegularPath(path));
            return parent == null ? null : new DirectoryInfo(parent);
        }

        public static string[] GetFiles(string path) => System.IO.Directory.GetFiles(Path.GetRegularPath(path));

        public static string[] GetFiles(string path, string searchPattern) => System.IO.Directory.GetFiles(Path.GetRegularPath(path), searchPattern);

        public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption) => System.IO.Directory.GetFiles(Path.GetRegularPath(path), searchPattern, searchOption);

        public static IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption) => System.IO.Directory.EnumerateFiles(Path.GetRegularPath(path), searchPattern, searchOption);

        public static DirectorySecurity GetAccessControl(string path) => System.IO.Directory.GetAccessControl(Path.GetRegularPath(path));

        public static FileSystemEntryInfo GetFileSystemEntryInfo(string path)
        {
            var info = new System.IO.DirectoryInfo(Path.GetRegularPath(path));
            if (!info.Exists)
                throw new DirectoryNotFoundException("(3) The system cannot find the path specified: [" + path + "]");
            return new FileSystemEntryInfo(info);
        }

        public static LinkTargetInfo GetLinkTargetInfo(string path) => LinkTargetInfo.Read(path);

        /// <summary>
        /// Lists the folder's files and folders (not its subfolders' entries), as FileInfo and
        /// DirectoryInfo, keeping those the InclusionFilter accepts. A listing error goes to the
        /// ErrorFilter: true goes on with what was read, false (or no filter) throws.
        /// </summary>
        public static IEnumerable<T> EnumerateFileSystemEntryInfos<T>(string path, DirectoryEnumerationFilters filters)
        {
            var folder = new System.IO.DirectoryInfo(Path.GetRegularPath(path));
            if (!folder.Exists)
                throw new DirectoryNotFoundException("(3) The system cannot find the path specified: [" + path + "]");
            System.IO.FileSystemInfo[] entries;
            try
            {
                entries = folder.GetFileSystemInfos();
            }
            catch (Exception ex) when (filters?.ErrorFilter != null && !(ex is OutOfMemoryException))
            {
                if (!filters.ErrorFilter(Marshal.GetHRForException(ex) & 0xFFFF, ex.Message, path))
                    throw;
                entries = new System.IO.FileSystemInfo[0];
            }
            foreach (var entry in entries)
            {
                var entryInfo = new FileSystemEntryInfo(entry);
                if (filters?.InclusionFilter != null && !filters.InclusionFilter(entryInfo))
                    continue;
                object item;
                if (typeof(T) == typeof(string))
                    item = entryInfo.FullPath;
                else if (typeof(T) == typeof(FileSystemEntryInfo))
                    item = entryInfo;
                else if (entry is System.IO.DirectoryInfo directory)
                    item = new DirectoryInfo(directory);
                else
                    item = new FileInfo((System.IO.FileInfo)entry);
                yield return (T)item;
            }
        }
    }

    public delegate bool ErrorHandler(int errorCode, string errorMessage, string pathProcessed);

    public class DirectoryEnumerationFilters
    {
        public Predicate<FileSystemEntryInfo> InclusionFilter { get; set; }

        public Predicate<FileSystemEntryInfo> RecursionFilter { get; set; }

        public ErrorHandler ErrorFilter { get; set; }
    }

    /// <summary>What a file-system entry held when it was read.</summary>
    public sealed class FileSystemEntryInfo
    {
        internal FileSystemEntryInfo(System.IO.FileSystemInfo info)
        {
            Attributes = info.Attributes;
            FileName = info.Name;
            FullPath = info.FullName;
            FileSize = info is System.IO.FileInfo file ? file.Length : 0;
            LastWriteTimeUtc = info.LastWriteTimeUtc;
        }

        public FileAttributes Attributes { get; set; }

        public string FileName { get; set; }

        public string FullPath { get; set; }

        public long FileSize { get; set; }

        public DateTime LastWriteTimeUtc { get; set; }

        public bool IsDirectory => (Attributes & FileAttributes.Directory) != 0;

        public bool IsReparsePoint => (Attributes & FileAttributes.ReparsePoint) != 0;
    }

    public abstract class FileSystemInfo
    {
        internal System.IO.FileSystemInfo Info;

        public string Name => Info.Name;

        public string FullName => Info.FullName;

        public bool Exists => Info.Exists;

        public string Extension => Info.Extension;

        public FileAttributes Attributes
        {
            get => Info.Attributes;
            set => Info.Attributes = value;
        }

        public DateTime CreationTime => Info.CreationTime;

        public DateTime LastWriteTime => Info.LastWriteTime;

        public DateTime LastWriteTimeUtc => Info.LastWriteTimeUtc;

        public FileSystemEntryInfo EntryInfo => new FileSystemEntryInfo(Info);

        public abstract void Delete();

        public void Refresh() => Info.Refresh();

        public override string ToString() => Info.ToString();
    }

    public sealed class FileInfo : FileSystemInfo
    {
        public FileInfo(string fileName) : this(new System.IO.FileInfo(Path.GetRegularPath(fileName)))
        {
        }

        internal FileInfo(System.IO.FileInfo info)
        {
            Info = info;
        }

        private System.IO.FileInfo File => (System.IO.FileInfo)Info;

        public long Length => File.Length;

        public string DirectoryName => File.DirectoryName;

        public DirectoryInfo Directory => File.Directory == null ? null : new DirectoryInfo(File.Directory);

        public bool IsReadOnly
        {
            get => File.IsReadOnly;
            set => File.IsReadOnly = value;
        }

        public override void Delete() => File.Delete();

        public void MoveTo(string destinationPath) => File.MoveTo(Path.GetRegularPath(destinationPath));

        public FileInfo CopyTo(string destinationPath, bool overwrite) => new FileInfo(File.CopyTo(Path.GetRegularPath(destinationPath), overwrite));

        public FileStream OpenRead() => File.OpenRead();

        public FileStream Open(FileMode mode, FileAccess access, FileShare share) => File.Open(mode, access, share);
    }

    public sealed class DirectoryInfo : FileSystemInfo
    {
        public DirectoryInfo(string path) : this(new System.IO.DirectoryInfo(Path.GetRegularPath(path)))
        {
        }

        internal DirectoryInfo(System.IO.DirectoryInfo info)
        {
            Info = info;
        }

        private System.IO.DirectoryInfo Folder => (System.IO.DirectoryInfo)Info;

        public DirectoryInfo Parent => Folder.Parent == null ? null : new DirectoryInfo(Folder.Parent);

        public void Create() => Folder.Create();

        public override void Delete() => Folder.Delete();

        public void Delete(bool recursive) => Folder.Delete(recursive);

        public FileInfo[] GetFiles() => Folder.GetFiles().Select(f => new FileInfo(f)).ToArray();

        public FileInfo[] GetFiles(string searchPattern) => Folder.GetFiles(searchPattern).Select(f => new FileInfo(f)).ToArray();

        public DirectoryInfo[] GetDirectories() => Folder.GetDirectories().Select(d => new DirectoryInfo(d)).ToArray();
    }

    public sealed class DriveInfo
    {
        private readonly System.IO.DriveInfo _drive;

        public DriveInfo(string driveName)
        {
            _drive = new System.IO.DriveInfo(Path.GetRegularPath(driveName));
        }

        private DriveInfo(System.IO.DriveInfo drive)
        {
            _drive = drive;
        }

        public static DriveInfo[] GetDrives() => System.IO.DriveInfo.GetDrives().Select(d => new DriveInfo(d)).ToArray();

        public string Name => _drive.Name;

        public DriveType DriveType => _drive.DriveType;

        public bool IsReady => _drive.IsReady;

        public long TotalFreeSpace => _drive.TotalFreeSpace;

        public long AvailableFreeSpace => _drive.AvailableFreeSpace;

        public long TotalSize => _drive.TotalSize;

        public string VolumeLabel => _drive.VolumeLabel;

        public string DriveFormat => _drive.DriveFormat;

        public override string ToString() => Name;
    }

    public enum SymbolicLinkType
    {
        Absolute = 0,
        Relative = 1
    }

    /// <summary>The target of a link (here a symbolic link, read with readlink).</summary>
    public class LinkTargetInfo
    {
        internal LinkTargetInfo(string target)
        {
            PrintName = target;
            SubstituteName = target;
        }

        public string PrintName { get; }

        public string SubstituteName { get; }

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, IntPtr size);

        internal static LinkTargetInfo Read(string path)
        {
            var regular = Path.GetRegularPath(path);
            var attributes = System.IO.File.GetAttributes(regular);
            if ((attributes & FileAttributes.ReparsePoint) == 0)
                throw new NotAReparsePointException("(4390) The file or directory is not a reparse point: [" + path + "]");
            var buffer = new byte[4096];
            var length = readlink(regular, buffer, (IntPtr)buffer.Length);
            if (length < 0)
                throw new UnrecognizedReparsePointException("(4394) The data present in the reparse point buffer is invalid: [" + path + "]");
            var target = Encoding.UTF8.GetString(buffer, 0, length);
            return new SymbolicLinkTargetInfo(target, System.IO.Path.IsPathRooted(target) ? SymbolicLinkType.Absolute : SymbolicLinkType.Relative);
        }
    }

    public class SymbolicLinkTargetInfo : LinkTargetInfo
    {
        internal SymbolicLinkTargetInfo(string target, SymbolicLinkType linkType) : base(target)
        {
            LinkType = linkType;
        }

        public SymbolicLinkType LinkType { get; }
    }

    [Serializable]
    public class NotAReparsePointException : IOException
    {
        public NotAReparsePointException(string message) : base(message)
        {
        }

        public NotAReparsePointException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    [Serializable]
    public class UnrecognizedReparsePointException : IOException
    {
        public UnrecognizedReparsePointException(string message) : base(message)
        {
        }
    }

    [Flags]
    public enum CopyOptions
    {
        None = 0,
        FailIfExists = 1,
        Restartable = 2
    }

    public enum CopyMoveProgressResult
    {
        Continue = 0,
        Cancel = 1,
        Stop = 2,
        Quiet = 3
    }

    public enum CopyMoveProgressCallbackReason
    {
        ChunkFinished = 0,
        StreamSwitch = 1
    }

    public delegate CopyMoveProgressResult CopyMoveProgressRoutine(long totalFileSize, long totalBytesTransferred, long streamSize, long streamBytesTransferred, int streamNumber, CopyMoveProgressCallbackReason callbackReason, object userData);

    /// <summary>What a copy did: files and bytes copied, and the error when it stopped.</summary>
    public sealed class CopyMoveResult
    {
        internal CopyMoveResult(string source, string destination)
        {
            Source = source;
            Destination = destination;
        }

        public string Source { get; }

        public string Destination { get; }

        public bool IsCanceled { get; internal set; }

        public int ErrorCode { get; internal set; }

        public string ErrorMessage { get; internal set; }

        public long TotalBytes { get; internal set; }

        public long TotalFiles { get; internal set; }
    }
}
