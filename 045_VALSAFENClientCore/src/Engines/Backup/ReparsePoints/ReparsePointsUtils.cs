/*
 * Resolves where a file or folder really lives on Windows: the mount point or volume that holds
 * it, and what a chain of symbolic links or junctions finally points to. GetFolderPathRoot and
 * GetFilePathRoot resolve the input path first. GetPathRoot then walks up the parent folders
 * looking for a reparse point and asks kernel32 for its volume name. GetReparsePointRootTarget
 * follows link after link through the AlphaFS directory and file APIs. It strips native path
 * prefixes and resolves relative targets until it reaches an entry that is not a reparse point.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using System.Text;
using Alphaleonis.Win32.Filesystem;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Engines.Backup.ReparsePoints
{
    /// <summary>
    /// https://github.com/alphafs/alphafs/wiki/How-to-enumerate-all-files-and-directories-in-the-path-including-symbolic-links
    /// </summary>
    public static class ReparsePointsUtils
    {
        /// <summary>
        /// Native prefix on substitute names: "\??\C:\Data" becomes "C:\Data" once it is stripped.
        /// </summary>
        private const string NonInterpretedPathPrefix = @"\??\";
        /// <summary>
        /// UNC form of the prefix: "\??\UNC\srv\share" keeps "\srv\share" and gains one leading
        /// backslash, giving "\\srv\share". It is tested before the shorter prefix, which it also
        /// begins with.
        /// </summary>
        private const string NonInterpretedPathPrefixUnc = @"\??\UNC";
        /// <summary>
        /// Matched as the text "(4390)" at the start of an exception message by
        /// IsNotAReparsePointException.
        /// </summary>
        public const int NotAReparsePointExceptionId = 4390;

        private static readonly ILog Log = Context.I.LogManager.GetLog(typeof(ReparsePointsUtils));

        #region GetPathRoot

        /// <summary>
        /// SetLastError lets GetVolumeName read the Win32 error when the call returns false.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetVolumeNameForVolumeMountPoint(string lpszVolumeMountPoint, [Out] StringBuilder lpszVolumeName, uint cchBufferLength);

        /// <summary>
        /// Returns PathRootInfo.Empty when the resolved folder does not exist.
        /// </summary>
        public static PathRootInfo GetFolderPathRoot(string folderPath)
        {
            folderPath = DorbeVex.Client.Library.Pinvoke.Win32Api.GetFinalPathName(folderPath);
            var directory = new DirectoryInfo(folderPath);
            if (directory.Exists)
            {
                return GetPathRoot(directory.FullName, directory.Parent);
            }
            return PathRootInfo.Empty;
        }

        /// <summary>
        /// A name containing * or ? is resolved to the first matching file in its folder. If no
        /// existing file results, the path is tried as a folder, and an unmatched wildcard path is
        /// not one, so Empty is returned.
        /// </summary>
        public static PathRootInfo GetFilePathRoot(string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            var directoryName = Path.GetDirectoryName(filePath);

            FileInfo fileInfo;
            if (filePath.Contains("*") || filePath.Contains("?"))
            {
                fileInfo = new DirectoryInfo(directoryName).GetFiles(fileName).FirstOrDefault();
                if (fileInfo != null)
                {
                    filePath = DorbeVex.Client.Library.Pinvoke.Win32Api.GetFinalPathName(fileInfo.FullName);
                    fileInfo = new FileInfo(filePath);
                }
            }
            else
            {
                filePath = DorbeVex.Client.Library.Pinvoke.Win32Api.GetFinalPathName(filePath);
                fileInfo = new FileInfo(filePath);
            }
            var isReadOnly = fileInfo?.IsReadOnly;
            if (fileInfo != null && fileInfo.Exists && !string.IsNullOrWhiteSpace(fileInfo.DirectoryName))
            {
                return GetPathRoot(fileInfo.FullName, fileInfo.Directory);
            }

            if (!Directory.Exists(filePath))
            {
                return PathRootInfo.Empty;
            }

            var directory = new DirectoryInfo(filePath);
            return GetPathRoot(directory.FullName, directory.Parent);
        }

        private static PathRootInfo GetPathRoot(string fullName, DirectoryInfo directory)
        {
            var pathRoot = Path.GetPathRoot(fullName);
            // A null directory means fullName has no parent and is itself a root. "C:\" gives the
            // mount point "C:\" with exactly one trailing separator.
            if (directory == null)
            {
                var mountPoint = pathRoot.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return new PathRootInfo(GetVolumeName(mountPoint), mountPoint);
            }

            // Walks upward from the containing folder, stopping at the drive root, at a folder
            // that does not exist, or past the top. For C:\Mnt\Disk2\a.txt with Disk2 a mounted
            // folder, the first step sees the reparse attribute and returns C:\Mnt\Disk2 with its
            // volume name.
            for (var parent = new DirectoryInfo(directory.FullName);
                 parent != null && parent.Exists && !parent.FullName.EqualsCio(pathRoot);
                 parent = parent.Parent)
            {
                if ((parent.Attributes & System.IO.FileAttributes.ReparsePoint) == System.IO.FileAttributes.ReparsePoint)
                {
                    var mountPoint = parent.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    var volumeName = GetVolumeName(mountPoint);
                    return new PathRootInfo(parent.FullName, volumeName);
                }
            }
            // With no reparse-point ancestor, the plain drive root is returned with no volume
            // name.
            return new PathRootInfo(pathRoot, null);
        }

        private static string GetVolumeName(string mountPoint)
        {
            // The buffer holds 100 characters, the same count passed as its length. A failed call
            // raises an exception built from the last Win32 error.
            var volumeNameBuffer = new StringBuilder(100);
            if (!GetVolumeNameForVolumeMountPoint(mountPoint, volumeNameBuffer, 100))
            {
                Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
            return volumeNameBuffer.ToString();
        }


        #endregion GetPathRoot

        #region GetReparsePointRootTarget

        /// <summary>
        /// Returns null when the input is not a reparse point, since the loop never runs. Returns
        /// the input itself when the link type is unrecognized. Other failures from the link
        /// lookup, such as NotAReparsePointException, reach the caller.
        /// </summary>
        public static string GetReparsePointRootTarget(string reparsePoint)
        {
            try
            {
                Guard.AgainstNullOrEmpty(reparsePoint, "reparsePoint");

                var rootTarget = (string)null;
                var reparsePointInfo = GetFileSystemEntryInfo(Path.GetLongPath(reparsePoint));
                // An entry without FullPath is given the long input path, so the loop has a path
                // to resolve.
                if (string.IsNullOrEmpty(reparsePointInfo.FullPath)) reparsePointInfo.FullPath = Path.GetLongPath(reparsePoint);

                // A cycle of links never reaches a non-reparse entry. It ends when a link is seen
                // a second time, and a failed lookup inside the loop also ends it early.
                var visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                while (reparsePointInfo.IsReparsePoint)
                {
                    var cleanedReparsePoint = Path.GetLongPath(reparsePointInfo.FullPath);
                    if (!visited.Add(cleanedReparsePoint))
                    {
                        break;
                    }

                    var linkTargetInfo = GetLinkTargetInfo(cleanedReparsePoint);
                    // Each pass replaces rootTarget, so the result is the target of the last link
                    // followed.
                    rootTarget = linkTargetInfo.SubstituteName;

                    if (rootTarget.StartsWith(NonInterpretedPathPrefixUnc, StringComparison.OrdinalIgnoreCase))
                    {
                        rootTarget = @"\" + rootTarget.Substring(NonInterpretedPathPrefixUnc.Length);
                    }
                    else if (rootTarget.StartsWith(NonInterpretedPathPrefix))
                    {
                        rootTarget = rootTarget.Substring(NonInterpretedPathPrefix.Length);
                    }

                    // Relative symlink targets are anchored at the link's own parent folder: a
                    // link \\srv\share\a\link pointing to ..\b resolves to \\srv\share\b.
                    if (linkTargetInfo is SymbolicLinkTargetInfo symbolicLinkTargetInfo
                        && symbolicLinkTargetInfo.LinkType == SymbolicLinkType.Relative)
                    {
                        //When Local Host is used, Path.GetFullPath() will convert UNC path
                        //to local path
                        var directoryName = Path.GetDirectoryName(cleanedReparsePoint.TrimEnd('\\'));
                        rootTarget = Path.Combine(directoryName, rootTarget);
                        rootTarget = Path.GetFullPath(rootTarget);
                        if (rootTarget.Contains(@"..\")) //Path.GetFullPath() doesn't resolve '..' correctly in case of UNC path
                        {
                            rootTarget = System.IO.Path.GetFullPath(Path.GetRegularPath(rootTarget));
                        }
                    }

                    // If the next target cannot be read, the chain stops and the target already
                    // computed is returned.
                    try
                    {
                        var longRootTarget = Path.GetLongPath(rootTarget);
                        reparsePointInfo = GetFileSystemEntryInfo(longRootTarget);
                        if (string.IsNullOrEmpty(reparsePointInfo.FullPath)) reparsePointInfo.FullPath = longRootTarget;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Cannot get info for '{0}' - {1}", rootTarget, ex.Message);
                        break;
                    }

                }

                return rootTarget;
            }
            catch (UnrecognizedReparsePointException rpex)
            {
                Log.Debug(rpex);
                return reparsePoint;
            }
        }

        /// <summary>
        /// Tries the entry as a directory first and falls back to the file API on any exception. An
        /// exception from the file call goes to the caller.
        /// </summary>
        private static FileSystemEntryInfo GetFileSystemEntryInfo(string reparsePoint)
        {
            try
            {
                return Directory.GetFileSystemEntryInfo(reparsePoint);
            }
            catch (Exception)
            {
                return File.GetFileSystemEntryInfo(reparsePoint);
            }
        }

        /// <summary>
        /// Uses the same directory-then-file order. A not-a-reparse-point error from either call is
        /// wrapped in NotAReparsePointException with the path. Any other directory-side error falls
        /// through to the file attempt, and any other file-side error is rethrown.
        /// </summary>
        private static LinkTargetInfo GetLinkTargetInfo(string reparsePoint)
        {
            try
            {
                return Directory.GetLinkTargetInfo(reparsePoint);
            }
            catch (Exception ex)
            {
                if (ex.IsNotAReparsePointException())
                {
                    throw new NotAReparsePointException(reparsePoint, ex);
                }

                try
                {
                    return File.GetLinkTargetInfo(reparsePoint);
                }
                catch (Exception ex2)
                {
                    if (ex2.IsNotAReparsePointException())
                    {
                        throw new NotAReparsePointException(reparsePoint, ex2);
                    }
                    throw;
                }
            }
        }

        private static bool IsNotAReparsePointException(this Exception ex)
        {
            return ex.Message.StartsWith($"({NotAReparsePointExceptionId})");
        }

        #endregion GetReparsePointRootTarget

    }
}
