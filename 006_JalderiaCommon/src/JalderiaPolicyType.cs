/*
 * Numbers every kind of policy task as a serializable long-backed enum, and tags most members with
 * a component mask built by OR-ing JalderiaComponentFlag values, often with a
 * JalderiaPolicyTaskOptions set as well. The numbers are what gets serialized, so renumbering a
 * member changes the meaning of values already stored. The values from 0x2 to 0x1c that
 * JalderiaReportSupportedPoliciesType in Reports.cs lists must keep the same numbers here. Members
 * numbered 62 to 78 carry no attributes at all.
 */
using System;
using System.Linq;

namespace Jalderia.Common
{
    [Serializable]
    public enum JalderiaPolicyType : long
    {
        /// <summary>
        /// Unknown is 0, so it is the value of any uninitialized field of this type; its mask is
        /// JalderiaComponentFlag.Unknown alone, and it has no task options.
        /// </summary>
        [JalderiaComponentMask(JalderiaComponentFlag.Unknown)]
        Unknown = 0x0,

        /// <summary>
        /// Replication's mask ORs four components together, and it takes the Configure option
        /// rather than CanCanceled.
        /// </summary>
        [JalderiaComponentMask(JalderiaComponentFlag.Directory | JalderiaComponentFlag.EventManager | JalderiaComponentFlag.TaskManager | JalderiaComponentFlag.CredentialsManager)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.Configure)]
        Replication = 0x1,

        [JalderiaComponentMask(JalderiaComponentFlag.InstallationServer)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        Installation = 0x2,

        [JalderiaComponentMask(JalderiaComponentFlag.Agent | JalderiaComponentFlag.EsxAgent | JalderiaComponentFlag.MbrBackupAgent |
            JalderiaComponentFlag.AgentEmulator)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        Backup = 0x3,

        [JalderiaComponentMask(JalderiaComponentFlag.Agent | JalderiaComponentFlag.EsxAgent)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        Recovery = 0x4,

        [JalderiaComponentMask(JalderiaComponentFlag.StorageAttendant)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        Maintenance = 0x5,

        /// <summary>
        /// Obsolete members keep their numbers, so stored values 0x6 and 0xd still map to a name.
        /// </summary>
        [JalderiaComponentMask(JalderiaComponentFlag.Directory | JalderiaComponentFlag.EsxAgent)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        [Obsolete("No longer maintained")]
        ReportAcquisition = 0x6,

        [JalderiaComponentMask(JalderiaComponentFlag.ReportManager)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        Report = 0x7,

        [JalderiaComponentMask(JalderiaComponentFlag.Agent)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        PartitionAlignment = 0x8,

        /// <summary>
        /// Script has a component mask but no task options attribute, as do ImportStorage,
        /// CollectLogs, NfsServerMount, BlockMounterMount, FileTransfer, StorageTicket,
        /// VolumeRecoveryPlan and TestEnvironment.
        /// </summary>
        [JalderiaComponentMask(JalderiaComponentFlag.ScriptAgent)]
        Script = 0x9,

        /// <summary>
        /// Notification ORs two options, Hidden and NeverRun; it is the only member here that
        /// carries either of them.
        /// </summary>
        [JalderiaComponentMask(JalderiaComponentFlag.EventManager)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.Hidden | JalderiaPolicyTaskOptions.NeverRun)]
        Notification = 0xa,

        [JalderiaComponentMask(JalderiaComponentFlag.Directory)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        ComputerCrawling = 0xb,

        /// <summary>
        /// VmPartitionAlignment is 0xd, and no member uses 0xc or 0xe, so a stored 12 or 14 casts
        /// to an unnamed value.
        /// </summary>
        [JalderiaComponentMask(JalderiaComponentFlag.EsxAgent)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        [Obsolete("No longer maintained")]
        VmPartitionAlignment = 0xd,

        [JalderiaComponentMask(JalderiaComponentFlag.StorageAttendant)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        Archiving = 0xf,

        [JalderiaComponentMask(JalderiaComponentFlag.TaskManager)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.Configure)]
        TasksMaintenance = 0x10,

        [JalderiaComponentMask(JalderiaComponentFlag.MessageBus)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.Configure)]
        MessageBusMaintenance = 0x11,

        /// <summary>
        /// ComputerOnlineTracking lists its two attributes in the opposite order to its neighbours,
        /// which has no effect; its mask is JalderiaComponentFlag.All.
        /// </summary>
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.Configure)]
        [JalderiaComponentMask(JalderiaComponentFlag.All)]
        ComputerOnlineTracking = 0x12,

        [JalderiaComponentMask(JalderiaComponentFlag.StorageAttendant)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.Configure)]
        StorageBandwidth = 0x13,

        [JalderiaComponentMask(JalderiaComponentFlag.EventManager | JalderiaComponentFlag.TaskManager)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.Configure)]
        DataBaseMaintenance = 0x14,

        [JalderiaComponentMask(JalderiaComponentFlag.StorageAttendant)]
        ImportStorage = 0x15,

        [JalderiaComponentMask(JalderiaComponentFlag.Directory)]
        CollectLogs = 0x16,

        [JalderiaComponentMask(JalderiaComponentFlag.SibStorage)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        SibStorageCheckIntegrity = 0x17,

        [JalderiaComponentMask(JalderiaComponentFlag.Agent)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        Wipe = 0x18,

        [JalderiaComponentMask(JalderiaComponentFlag.SibStorage)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        SibStorageArchiving = 0x19,

        [JalderiaComponentMask(JalderiaComponentFlag.EsxVirtualizer)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        Virtualization = 0x1a,

        [JalderiaComponentMask(JalderiaComponentFlag.AgentEmulator)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        Emulation = 0x1b,

        [JalderiaComponentMask(JalderiaComponentFlag.StorageAttendant)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        StorageRebuild = 0x1c,

        [JalderiaComponentMask(JalderiaComponentFlag.StorageExport)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        ExportSession = 0x1d,

        [JalderiaComponentMask(JalderiaComponentFlag.StorageExport)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        ExportSessionDiskContainers = 0x1e,

        [JalderiaComponentMask(JalderiaComponentFlag.StorageExport)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        ExportSessionAsVmTemplate = 0x1f,
        
        [JalderiaComponentMask(JalderiaComponentFlag.StorageAttendant)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        StorageAttach = 0x20,

        [JalderiaComponentMask(JalderiaComponentFlag.NfsServer)]
        NfsServerMount = 0x21,

        [JalderiaComponentMask(JalderiaComponentFlag.BlockMounter)]
        BlockMounterMount = 0x22,

        [JalderiaComponentMask(JalderiaComponentFlag.StorageAttendant)]
        FileTransfer = 0x23,

        [JalderiaComponentMask(JalderiaComponentFlag.StorageAttendant)]
        StorageTicket = 0x24,

        [JalderiaComponentMask(JalderiaComponentFlag.VolumeRecoveryPlanner)]
        VolumeRecoveryPlan = 0x25,

        [JalderiaComponentMask(JalderiaComponentFlag.EsxAgent)]
        TestEnvironment = 0x26,

        [JalderiaComponentMask(JalderiaComponentFlag.StorageAttendant)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        StorageMounting = 0x27,

        [JalderiaComponentMask(JalderiaComponentFlag.InstallationServer)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        PrepareToUpgrade = 0x28,

        [JalderiaComponentMask(JalderiaComponentFlag.StorageArchiver)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        Retrieve = 0x29,

        [JalderiaComponentMask(JalderiaComponentFlag.GranularRecovery)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        ExchangeExport = 0x2a,

        [JalderiaComponentMask(JalderiaComponentFlag.GranularRecovery)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        AppVirtualization = 0x2b,
        
        //
        // Below are policy types that are not declared by core but should be
        // declared by extensions. On VC/Simple manager, the task type is not unknown,
        // but "foreign"
        //
        [ForeignTask]
        WindowsPhysicalBackup = 0x2C, //44
        [ForeignTask]
        StorageOperation = 0x2D, //45
        /// <summary>
        /// StorageTransfer is written in decimal (46), and the next member jumps to 0x3D (61),
        /// leaving 47 to 60 without a name.
        /// </summary>
        [JalderiaComponentMask(JalderiaComponentFlag.StorageTransfer)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.CanCanceled)]
        StorageTransfer = 46,


        [JalderiaComponentMask(JalderiaComponentFlag.EsxAgent)]
        [JalderiaPolicyTaskOptions(JalderiaPolicyTaskOptions.Configure)]
        EsxAgentConfiguration = 0x3D, //61
        /// <summary>
        /// From here to ConfigurationSynchronization the members take consecutive decimal numbers
        /// 62 to 78. Several match an earlier name apart from letter case, such as BACKUP (62) and
        /// Backup (3), MAINTENANCE (67) and Maintenance (5), and DatabaseMaintenance (77) and
        /// DataBaseMaintenance (0x14). These are different values, so parsing a name must be
        /// case-sensitive to land on the intended member.
        /// </summary>
        BACKUP = 62,
        jalderiaPolicyTask = 63,
        GranularRecoveryAppVirtualization = 64,
        GranularRecoveryExchangeExport = 65,
        LogsCollector = 66,
        MAINTENANCE = 67,
        ExportSessionDisks = 68,
        ExportSessionVirtualMachine = 69,
        jalderiaPolicyRestore = 70,
        StorageArchiving = 71,
        ReverseIncremental = 72,
        Incremental = 73,
        Core = 74,
        StorageMaintenance = 75,
        ArchiveMaintenance = 76,
        DatabaseMaintenance = 77,
        ConfigurationSynchronization = 78,
    }
}
