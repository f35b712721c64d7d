/*
 * Describes a drive as a location: its space totals, format, DriveType, readiness and volume
 * label, plus directory enumeration with an optional pattern and depth. Unlike IDirectoryInfo, it
 * has no parent, no file enumeration and no file-system item members.
 */
using System.Collections.Generic;
using System.IO;

namespace Jalderia.Sdk.FileSystem
{
    public interface IDriveInfo : ILocationItemInfo
    {
        // Properties

        long AvailableFreeSpace { get; }
        string DriveFormat { get; }
        DriveType DriveType { get; }

        bool IsReady { get; }

        long TotalFreeSpace { get;  }
        long TotalSize { get; }
        string VolumeLabel { get; }

        // Methods

        IEnumerable<IDirectoryInfo> EnumerateDirectories();
        IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern);
        IEnumerable<IDirectoryInfo> EnumerateDirectories(string searchPattern, SearchOption searchOption);

    }
}
