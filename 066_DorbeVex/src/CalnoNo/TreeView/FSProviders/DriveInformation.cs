/*
 * Describes one drive by its root name and type, and answers folder queries under it through the
 * Win32 FindFirstFile/FindNextFile search calls. Methods that take a path first reject paths that
 * don't start with the drive name (ignoring case), then search with a \\?\-prefixed wildcard
 * pattern. FormatUncPath builds that pattern for HasFolders and CanAccess, and subclasses can
 * override it. The base connection members report a drive that is always connected and persistent
 * with no remote name, so derived types supply real values.
 */
using System;
using System.IO;
using DorbeVex.Common;
using DorbeVex.Library.TreeView.FSProviders;
using DorbeVex.Client.Library.Pinvoke;

namespace CalnoNo.TreeView.FSProviders
{
    public class DriveInformation
    {
        /// <summary>
        /// Drive root as given, e.g. "C:\". Prefix checks compare against it, and the constructor's
        /// guard keeps it non-empty.
        /// </summary>
        protected readonly string name;
        private readonly DriveType driveType;

        public DriveInformation(string name, DriveType driveType)
        {
            Guard.AgainstNullOrEmpty(name, "name");

            this.name = name;
            this.driveType = driveType;
        }

        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Asks whether the drive root itself holds at least one subfolder, using the same search
        /// as the path overload but without its prefix check.
        /// </summary>
        public virtual bool HasFolders()
        {
            return this.HasFoldersImpl(this.FormatUncPath(name));
        }

        /// <summary>
        /// Gets a value indicating whether the drive is connected.
        /// </summary>
        /// <value>true if it's connected; otherwise, false.</value>
        public virtual bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the type of the drive.
        /// </summary>
        /// <value>The type of the drive.</value>
        public DriveType DriveType
        {
            get { return this.driveType; }
        }

        /// <summary>
        /// A base drive needs no connection, so this reports success without acting on the flag.
        /// </summary>
        public virtual bool Connect(CONNECT connect)
        {
            return true;
        }

        public virtual bool IsPersistent
        {
            get { return true; }
        }

        public virtual string RemoteName
        {
            get { return String.Empty; }
        }

        public virtual bool HasFolders(string dir)
        {
            if (String.IsNullOrEmpty(dir)) return false;
            // Paths on other drives answer false rather than being searched; with name "C:\",
            // "D:\Data" is rejected.
            if (!dir.StartsWith(this.name, StringComparison.OrdinalIgnoreCase)) return false;

            return this.HasFoldersImpl(this.FormatUncPath(dir));
        }

        public long FolderSize(string folder, out int filesCount, out int foldersCount)
        {
            if (String.IsNullOrEmpty(folder))
            {
                filesCount = 0;
                foldersCount = 0;
                return 0;
            }

            if (!folder.StartsWith(this.name, StringComparison.OrdinalIgnoreCase))
            {
                filesCount = 0;
                foldersCount = 0;
                return 0;
            }

            // A level of -1 means no depth limit: FolderSizeImpl recurses while level != 0, and
            // each step only moves it further below zero.
            return this.FolderSizeImpl(folder, -1, out filesCount, out foldersCount);
        }

        protected virtual string FormatUncPath(string path)
        {
            // The trailing separator is trimmed before "\*" is appended, so "C:\" becomes
            // "\\?\C:\*" rather than ending in a doubled backslash.
            return String.Format(@"\\?\{0}\*", path.TrimEnd(Path.DirectorySeparatorChar));
        }

        protected bool HasFoldersImpl(string path)
        {
            Kernel32.WIN32_FIND_DATA findData;
            using (Kernel32.SafeFindHandle handle = Kernel32.FindFirstFile(path, out findData))
            {
                if (handle.IsInvalid) return false;

                do
                {
                    // The "." and ".." entries carry the directory attribute too, so they are
                    // skipped; the loop stops at the first real subfolder.
                    if ((findData.dwFileAttributes & FileAttributes.Directory) > 0 &&
                        findData.cFileName != "." && 
                        findData.cFileName != "..")
                    {
                        return true;
                    }
                }
                while (Kernel32.FindNextFile(handle, out findData));
            }

            return false;
        }

        public bool CanAccess(string path)
        {
            if (String.IsNullOrEmpty(path)) return false;

            Kernel32.WIN32_FIND_DATA findData;
            using (Kernel32.SafeFindHandle handle = Kernel32.FindFirstFile(this.FormatUncPath(path), out findData))
            {
                // Access is judged only by whether the search could be opened; no entry is
                // examined.
                return !handle.IsInvalid;
            }
        }

        /// <summary>
        /// Sums file sizes under folder, counting files and subfolders on the way. The level limits
        /// depth: 0 counts direct subfolders without entering them, a positive n enters n levels,
        /// and a negative value never reaches 0, so it walks the whole tree.
        /// </summary>
        protected long FolderSizeImpl(string folder, int level, out int files, out int folders)
        {
            long total = 0;
            files = 0;
            folders = 0;

            Kernel32.WIN32_FIND_DATA findData;
            using (Kernel32.SafeFindHandle handle = Kernel32.FindFirstFile(@"\\?\" + folder + @"\*", out findData))
            {
                if (!handle.IsInvalid)
                {
                    do
                    {
                        if ((findData.dwFileAttributes & FileAttributes.Directory) > 0)
                        {
                            if (findData.cFileName != "." && findData.cFileName != "..")
                            {
                                folders++;
                                int t, f;
                                // A separator is added only when folder lacks one, so "C:\" plus
                                // "Data" gives "C:\Data".
                                string subFolder = folder + (folder.EndsWith("\\") ? "" : @"\") + findData.cFileName;

                                if (level != 0)
                                {
                                    total += this.FolderSizeImpl(subFolder, level - 1, out t, out f);
                                    folders += f;
                                    files += t;
                                }
                            }
                        }
                        else
                        {
                            files++;
                            // The 64-bit size arrives as two 32-bit halves, and the high half is
                            // scaled by 2^32; high 1 and low 5 give 4294967301 bytes.
                            total += findData.nFileSizeLow + (long)findData.nFileSizeHigh * 4294967296;
                        }
                    }
                    while (Kernel32.FindNextFile(handle, out findData));
                }
            }

            return total;
        }
    }

}
