/*
 * Declares file listing and reading for one backup session, with every member tagged for write
 * permission. EnumFiles either returns all results in one Hashtable or delivers them chunk by
 * chunk through IFileTransferChunk, and StopEnumeration is provided to halt a listing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.ObjectModel.DataStorage;

namespace Jalderia.ObjectModel
{
    public interface IFileTransfer : IDisposable
    {
        [AllowedRole(Permission.Write)] bool HasIndexStream(Guid volumeId);
        
        [AllowedRole(Permission.Write)] Stream GetFileStream(Guid volumeId, string fileName);
        
        [AllowedRole(Permission.Write)] IEnumerable<VolumeItem> EnumVolumeItems();

        [AllowedRole(Permission.Write)] Hashtable EnumFiles(FileSearchFilter filter);

        [AllowedRole(Permission.Write)] void EnumFiles(FileSearchFilter filter, IFileTransferChunk chunk);

        [AllowedRole(Permission.Write)] void StopEnumeration();
        
        [AllowedRole(Permission.Write)] IEnumerable<FileItem> GetDirectoryFiles(Guid volumeId, string[] directoryPath, UInt64 directoryId);

    }
}
