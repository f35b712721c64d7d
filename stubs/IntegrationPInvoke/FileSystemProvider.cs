// Stands for Integration.PInvoke.dll (the product's drive and file enumeration library, which the
// uninstaller removes but whose source is not in the repo): the drive records (Drive, MappedDrive),
// the small file record (SmallFileInfo) and the persistent network drive list, as far as 045's
// file-system cache and 066's backup tree use them. The network list asks Windows (mpr WNetOpenEnum);
// here it answers no persistent network drives, and the callers then read the registry list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorbeVex.Client.Library.Pinvoke;

namespace Integration.PInvoke.FileSystemProvider
{
    /// <summary>
    /// A drive root such as "C:\" with its type; a mapped drive also names its share.
    /// </summary>
    public class Drive
    {
        public Drive(string name, DriveType driveType)
        {
            Name = name;
            DriveType = driveType;
        }

        public string Name { get; }

        public DriveType DriveType { get; }

        public string RemoteName { get; protected set; }

        /// <summary>
        /// Whether the folder holds sub-folders; an unreadable folder counts as having none.
        /// </summary>
        public bool HasFolders(string path)
        {
            try
            {
                return Directory.EnumerateDirectories(path).Any();
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class MappedDrive : Drive
    {
        public MappedDrive(string localName, string remoteName)
            : base(localName, DriveType.Network)
        {
            RemoteName = remoteName;
        }
    }

    /// <summary>
    /// The few facts of a file that the file lists show.
    /// </summary>
    public class SmallFileInfo
    {
        public SmallFileInfo(System.IO.FileInfo info)
            : this(info.Name, info.FullName, info.Length, info.LastWriteTime)
        {
        }

        public SmallFileInfo(Alphaleonis.Win32.Filesystem.FileInfo info)
            : this(info.Name, info.FullName, info.Length, info.LastWriteTime)
        {
        }

        public SmallFileInfo(string name, string fullName, long length, DateTime lastWriteTime)
        {
            Name = name;
            FullName = fullName;
            Length = length;
            LastWriteTime = lastWriteTime;
        }

        public string Name { get; }

        public string FullName { get; }

        public long Length { get; }

        public DateTime LastWriteTime { get; }
    }
}

namespace Integration.PInvoke
{
    public static class NetworkResources
    {
        public static IEnumerable<NETRESOURCE> GetPersistentNetDrives()
        {
            return new NETRESOURCE[0];
        }
    }
}
