/*
 * Numbers the searchable fields of metadata items on a long base, so the large values at the end
 * fit. Many values repeat, so a stored number cannot tell those names apart, and Enum.ToString on
 * such a value may return any one of its names. The values fall in bands: small numbers for
 * volume, disk, partition, Hyper-V and Exchange database fields, the 1000s for inventory objects,
 * bands from 1100 to 1400 for volume, inclusion, cluster and mailbox fields, and large hexadecimal
 * constants last.
 */
using System.Diagnostics.CodeAnalysis;

namespace Jalderia.Common {
    public enum JalderiaMetaItemSearchFieldId : long {
        [SuppressMessage("csharpsquid", "S2344", Justification = "External enum")]
        None = 0,
        Name = 1,
        Text = 2,
        Container = 3,

        HasSubitems = 4,
        Subitems = 5,
        /// <summary>
        /// Letter shares 5 with Subitems, so the two names compare equal.
        /// </summary>
        Letter = 5,
        System = 6,
        Boot = 7,
        Oem = 8,
        TotalClusters = 9,
        FreeClusters = 10,
        ClusterSize = 11,
        FileSystemType = 12,
        MountPaths = 13,
        Label = 14,
        Extension = 15,
        DiskNumber = 16,
        Number = 17,
        Size = 18,
        FreeSize = 19,
        AlignmentFlags = 20,
        GuidPath = 21,
        PartOffset = 22,
        Msr = 23,
        PartSize = 24,
        HyperVEnabledState = 25,
        HyperVHealthState = 26,
        HyperVVhds = 27,
        /// <summary>
        /// The value 32 is given to Efi below as well, so a switch cannot list HyperVMachineId and
        /// Efi as separate cases.
        /// </summary>
        HyperVMachineId = 32,
        HyperVMachineName = 33,
        HyperVMachineCreationTime = 40,
        HyperVMachineVersion = 41,
        HyperVMachineSnapshot = 42,
        HyperVMachineSnapshotNow = 43,
        HyperVMachineClustered = 44,
        HyperVMachineBackupPossible = 45,
        HyperVMachineSize = 46,
        HyperVServerName = 47,
        /// <summary>
        /// The numbers 28 to 31 come after 47 here, so the values are not in declaration order.
        /// </summary>
        PartType = 28,
        DiskIndexes = 29,
        DiskRemovable = 30,
        ChangeTrackingEnabled = 48,
        ExchangeNames = 31,
        /// <summary>
        /// IsDbMounted and IsDbInDAG repeat 33 and 34, which HyperVMachineName and, below,
        /// BitLocker and LockedBitLock also take.
        /// </summary>
        IsDbMounted = 33,
        IsDbInDAG = 34,
        IsDbActiveCopyOfDAG = 35,
        IsClustered = 36,
        ServerStatus = 37,
        DbSize = 38,
        Efi = 32,
        BitLocker = 33,
        LockedBitLock = 34,
        CftFilesMasks = 39,

        /// <summary>
        /// From 1000 on, each band starts a fresh run of sequential values.
        /// </summary>
        MorefId = 1000,
        InstanceUuid = 1001,
        AboutInfo = 1002,
        ChildItems = 1003,
        Parent = 1004,
        MorefType = 1005,
        ResourcePool = 1006,
        Datastore = 1007,
        HostSystem = 1008,
        VirtualAppParentFolder = 1009,
        ChildTypes = 1010,
        HostFolder = 1011,
        VmFolder = 1012,
        DatastoreFolder = 1013,
        ParentVApp = 1014,
        Datastores = 1015,

        VolumeItemId = 1100,
        VolumeItemMetadata = 1101,

        IncludeVolumeForBackup = 1200,
        IncludeVolumeForAttachRestore = 1201,
        IncludeVolumeForOverwriteRestore = 1202,
        ClusterRoleName = 1300,
        ClusterOwnerName = 1301,
        ClusterPossibleOwners = 1302,
        ClusterRoleActive = 1303,
        ClusterSharedVolumes = 1304,
        ClusterName = 1305,
        ItemPath = 1400,
        ItemType = 1401,
        VisibleRootFolder = 1402,
        DumpsterFolder = 1403,
        InboxFolder = 1404,
        OutboxFolder = 1405,
        SentItemsFolder = 1406,
        DeletedItemsFolder = 1407,
        DatabasePath = 1408,
        DatabaseLogPath = 1409,
        IsMailboxDatabase = 1410,
        ExchangeVersion = 1411,
        ExchangeWebUrl = 1412,
        VirtualizationInfo = 1413,
        SchemaFieldId = 1414,
        InstallationPath = 1415,
        /// <summary>
        /// These hexadecimal values are kept exactly as given and lie far outside the bands above.
        /// </summary>
        MessageClass = 0x001A001F,
        SubmitTime = 0x00390040,
        SentRepresentingName = 0x0042001F,
        SenderName = 0x0C1A001F,
        DisplayBcc = 0x0E02001F,
        DisplayCc = 0x0E03001F,
        DisplayTo = 0x0E04001F,
        DeliveryTime = 0x0E060040,
        MessageSize = 0x0E080003,
        MessageSize64 = 0x0E080014,
        HasAttach = 0x0E1B000B,
        ContentCount = 0x36020003,
        ContainerClass = 0x3613001F,
        DeletedMessageSize64 = 0x669B0014,
        LastLogonTime = 0x66A20040,
        MailboxOwnerDN = 0x676B001F,
        Associated = 0x67AA000B,
        /// <summary>
        /// AgentRole, VolumeName and Root follow Associated directly, because 1739194380 is
        /// 0x67AA000B plus 1.
        /// </summary>
        AgentRole = 1739194380,
        VolumeName = 1739194381,
        Root = 1739194382,
    }
}
