/*
 * Storage vocabulary shared across components: medium types tagged with a computer role, numbered
 * storage properties, roles, states and options as bit flags, and serializable parameter and
 * statistics structs. Addon types name an implementation type through an attribute. These enums
 * serialize as their numbers, so inserting a member into an implicitly numbered list shifts every
 * later value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Remoting;
using Jalderia.Base;

namespace Jalderia.Common
{
    [Serializable]
    public enum JalderiaStorageMediumType : long
    {
        /// <summary>
        /// Implicit numbering gives Disk 0, Esx 1, Report 2, Remote 3, Network 4, Removable 5, Gdi
        /// 6, GenericDisk 7, HyperV 8, GenericDisk2 9, Sequential 10, StrictSequential 11 and Tape
        /// 12.
        /// </summary>
        [ComputerRoleAttribue(JalderiaComputerRole.BackupServer)]        Disk,   // Not only for backup
        [ComputerRoleAttribue(JalderiaComputerRole.EsxStorageMedium)]    Esx,
        Report,
        Remote,
        [ComputerRoleAttribue(JalderiaComputerRole.BackupServer)]        Network,
        [ComputerRoleAttribue(JalderiaComputerRole.RemovableStorageMedium)] Removable,
        [ComputerRoleAttribue(JalderiaComputerRole.GdiStorageMedium)]    Gdi,
        [ComputerRoleAttribue(JalderiaComputerRole.BackupServer)]        GenericDisk,
        HyperV,
        GenericDisk2,
        Sequential,
        StrictSequential,
        Tape,

        // The same media under the names the SDK uses; each keeps its medium's role attribute,
        // since a value's name is looked up to read it.
        [ComputerRoleAttribue(JalderiaComputerRole.BackupServer)]        disk = Disk,
        [ComputerRoleAttribue(JalderiaComputerRole.EsxStorageMedium)]    ESX = Esx,
        [ComputerRoleAttribue(JalderiaComputerRole.BackupServer)]        networkDrive = Network,
        /// <summary>
        /// networkDrive and NetworkFileShare both alias Network (4), so formatting 4 may return any
        /// of the three names.
        /// </summary>
        [ComputerRoleAttribue(JalderiaComputerRole.BackupServer)]        NetworkFileShare = Network,
        [ComputerRoleAttribue(JalderiaComputerRole.BackupServer)]        Generic = GenericDisk,
    }


    public enum JalderiaStorageProperty : int
    {
        /// <summary>
        /// Catalog 0 through CheckWithParentStreamsCRC 27 are numbered implicitly, and the explicit
        /// numbers from 28 onward continue that run. Adding an implicit member above EncryptionKey
        /// would push CheckWithParentStreamsCRC to 28, where it would collide with EncryptionKey.
        /// </summary>
        Catalog = 0,
        EsxLocation,
        EsxConnection,
        LifetimeRetention,
        MaxTicketCount,
        MaxStreamCount,
        RemoteStorageConnection,
        FreeSpaceLimit,
        MaxSessionCountRetention,
        NetworkConnection,
        SibStorageId,
        ReadOnly,
        CheckOnImport,
        ImportArchivedFlag,
        CheckIntegrityMode,
        TrustInterval,
        VirtualDisk,
        VirtualDiskCreation,
        Encryption,
        EncryptionCredentialHost,
        GdiConnection,
        GdiLocation,
        TemporaryStorageId,
        RebuildOnStart,
        EsxConnectionEndpointId,
        CheckIntegrityInterval,
        RunCheckSessionOnComplete,
        CheckWithParentStreamsCRC,
        EncryptionKey = 28,
        SIBuuid = 29,
        VirtualDiskParams = 30,
        VirtualDiskCreationParams = 31,
        ESXConnectionParams = 32,
        ESXEndpointId = 33,
        networkConnectionParams = 34,
        JalderiaNetworkConnectionParam = 35,
    }


    [Serializable]
    [Flags]
    public enum JalderiaStorageRole : long
    {
        /// <summary>
        /// Primary aliases Backup (1); combining the two roles gives Backup | Archive = 3.
        /// </summary>
        Unspecified = 0,
        Backup = 0x01, // allow only session streams/StreamName.SESSION
        Archive = 0x02, // catalog/corporate,
        Primary = Backup,
    }

    /// <summary>
    /// Parameters for connect storage to remote storage manager
    /// </summary>
    [Serializable]
    public struct JalderiaRemoteStorageConnectionParams
    {
        public Security.JalderiaCredentialType credentialType; // authority type
        public string server;
        public int    port;
    }


    /// <summary>
    /// Data deduplication parameters
    /// </summary>
    [Serializable]
    public struct SibStorageParams {
        public int blockSize;
        public string storagePath;
        public bool backgroundCheckIntegrityTask;
        public TimeSpan trustSpan;
        public Guid archiveSibStorageId;

        /// <summary>
        /// A default-constructed struct starts with state CreatePending, the zero value of
        /// SibStorageState.
        /// </summary>
        public SibStorageState state;
    }

    [Serializable]
    public enum SibStorageState:int
    {
        CreatePending,
        Initialized,
    }

    [Serializable]
    [Flags]
    public enum StorageState : long
    {
        /// <summary>
        /// No member uses bit 0x02; a combined state such as RebuildPending | Initializing is 0x21.
        /// </summary>
        None = 0,
        RebuildPending = 0x01,
        RepairPending = 0x04,
        CatalogRepairPending = 0x08,
        CatalogRebuildPending = 0x10,
        Initializing = 0x20
    }

    /// <summary>
    /// Storage medium statistics
    /// </summary>
    [Serializable]
    public struct JalderiaStorageStatistics
    {
        /// <summary>
        /// These fields parallel JalderiaStorageReportProperty in Reports.cs, and the two
        /// dictionaries map a string key to a long.
        /// </summary>
        public long catalogCount;
        public long sessionCount;
        public Dictionary<string, long> sessionCountByCatalog;
        public long freeSpace;
        public long totalSpace;
        public long dataSize;
        public Dictionary<string, long> dataSizeByCatalog;
    }


    [Serializable]
    public struct JalderiaStorageCatalogPath
    {
        public Guid storageId;
        public IEnumerable<Guid> catalogsId;
    }


    [Flags]
    [Serializable]
    public enum JalderiaStorageOptions:int
    {
        /// <summary>
        /// Single-bit options from 0x01 to 0x10 that combine freely; Unknown (0) means no bit is
        /// set.
        /// </summary>
        Unknown = 0,
        AllowIncompleteSession = 0x01,
        AllowSiblingStreams   = 0x02,
        AllowSessionChildStreams = 0x04,
        AllowStreamMerging = 0x08,
        StreamMergingPerformedOnDeletion = 0x10,
    }


    [Flags]
    [Serializable]
    public enum JalderiaVirtualDiskVendor : uint
    {
        /// <summary>
        /// No member is zero or 0x40, so default(JalderiaVirtualDiskVendor) is an unnamed 0; values
        /// combine as bits, for example VMDK | VHD = 0x0C.
        /// </summary>
        VMDK = 0x04,
        VHD = 0x08,
        HDD = 0x10,
        VDI = 0x20,
        PVHD = 0x80,
    }

    #region Addons
    #region AddonArguments
    [Serializable]
    public struct JalderiaStorageAddonInfo
    {
        public string typename;
        public Version version;
    }

    [Serializable]
    public enum JalderiaStorageAddonType : long
    {
        /// <summary>
        /// Implicit values run from Unknown 0 to RemovableDiskPool 6. Esx and Virtualization name
        /// the same addon typename, and Unknown and RemovableDiskPool carry none.
        /// </summary>
        Unknown,
        [JalderiaAddonTypename("Jalderia.Server.JalderiaEsxStorageMedium")]
        Esx,
        [JalderiaAddonTypename("Jalderia.Server.JalderiaEsxStorageMedium")]
        Virtualization,
        [JalderiaAddonTypename("Jalderia.Diagnostics.JalderiaReportStorageMedium")]
        Report,
        [JalderiaAddonTypename("Jalderia.Server.JalderiaVimStorageMedium")]
        FileTransfer,
        [JalderiaAddonTypename("Jalderia.Server.VimStorageAddon")]
        TestConnection,
        RemovableDiskPool
    }
    #endregion
    #endregion


}
