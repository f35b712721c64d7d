/*
 * Shared enums, two serializable structs and a small interface used across the Jalderia code:
 * property keys for Exchange databases, storage groups and servers, backup method choices,
 * integrity check modes, change event kinds, computer removal and state options, and check result
 * codes. Most of these types carry [Serializable], so their values can be serialized; ChannelType,
 * IDbRowUpdate and CheckStatus do not.
 */
using System;
using System.Data.Common;
using Jalderia.Base;

namespace Jalderia.Common
{
    [Serializable]
    public enum ExchangeDatabaseProps
    {
        EdbFilePath,
        LogicalPath,
        Mailboxes,
        Name,
        EdbFileSize,
        UseReplicationService,
        DbIsPassiveCopyOfDag,
        IsPublicFolderDatabase,
        BlockSios,
        CircularLoggingEnabled,
        ServerName,
        StorageGroup,
        StorageGroupGuid,
        HasLocalCopy,
        IsPublicFolder
    }

    [Serializable]
    public enum ExchangeStorageGroupProps
    {
        Name,
        ServerName,
        LogicalPath,
        SystemFolderPath,
        LogFolderPath,
        LogFilePrefix,
        HasLocalCopy,
        CircularLoggingEnabled,
        BlockSios,
        UseReplicationService,
        HasPublicFolder
    }

    [Serializable]
    public enum ExchangeServerProps
    {
        Version,
        CheckTime
    }

    [Serializable]
    public enum BackupMethod
    {
        Auto,
        IteCbt,
        Ite,
        PureCbt,
        RawCopy
    }

    [Serializable, Obsolete]
    public enum BackupMode
    {
        Normal,
        DiskRawCopy,
        Troubleshooting
    }

    [Serializable]
    [Obsolete]
    public enum CbtBitmapMode
    {
        JALDERIA,
        VMwareCBT,
        None
    }

    [Serializable]
    public enum ChangedEventType
    {
        None,
        Add,
        Update,
        Delete,
        /// <summary>
        /// Create is an alias of Add with value 1, so the two cannot be told apart once stored, and
        /// which name ToString shows is not fixed.
        /// </summary>
        Create = Add
    }

    [Serializable]
    public struct EsxVmProtectionRule
    {
        public string[] itemPath;
        public BackupMethod backupMethod;
        /// <summary>
        /// OptionalField lets data serialized without this field still deserialize; the field then
        /// keeps its default value.
        /// </summary>
        [Obsolete]
        [System.Runtime.Serialization.OptionalField]
        public CbtBitmapMode cbtBitmapMode;
        [System.Runtime.Serialization.OptionalField]
        [Obsolete]
        public string preSnapshotScript;
        [Obsolete]
        [System.Runtime.Serialization.OptionalField]
        public string postSnapshotScript;
        public MetaItemSelection vmSelection;
        /// <summary>
        /// Also optional: when it is absent from older data it stays false, so quiescing stays
        /// enabled.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        public bool disableQuiescing;
    }

    /// <summary>
    /// Bit flags that combine with |. Each mode has its own bit except Undefined (0) and
    /// HighObsolete, whose value 3 equals Low | Medium, so a stored 3 reads as both of those flags.
    /// </summary>
    [Serializable]
    [Flags]
    public enum CheckIntegrityMode
    {
        Undefined = 0,
        Low = 1,
        Medium = 2,
        High = 4,
        [Obsolete]
        HighObsolete = 3,
        Full = 8,
        BaseLow = 32,
        DeduplicationBlockExistance = 64,
        StreamMountability = 128,
        VolumeFileSystem = 256,
        StreamCRC = 512,
        ParentStreamsCRC = 1024,
        DeduplicatonBlockCRC = 2048,
        /// <summary>
        /// ChainAndContent takes bit 0x10 (16), the gap between Full (8) and BaseLow (32).
        /// </summary>
        ChainAndContent = 0x10,
        JalderiaChecknrepair = 0x1000,
    } ;

    public interface IDbRowUpdate
    {
        void ContentUpdate(DbConnection connection);
    }

    [Serializable]
    public struct EsxVmNvramParams
    {
        public string nvramFilePath;
        public string datacenterPath;
        public string datastoreName;
    }

    public enum ChannelType
    {
        TCP,
        TCPInternal
    }

    [Serializable]
    public enum ComputerRemovalOptions
    {
        None,
        DoFinalReplication,
        PostponeDeinstallation,
        CreateDeinstallationTask,
        /// <summary>
        /// Forcibly is pinned to 4, one past CreateDeinstallationTask (3). The enum is not marked
        /// Flags, and 1 | 2 would equal CreateDeinstallationTask, so each value stands for a single
        /// choice.
        /// </summary>
        Forcibly = 4,
    }

    [Serializable]
    public enum ComputerStateSetOptions
    {
        None,
        Set,
        Clear
    }

      /// <summary>
      /// Result codes backed by uint, numbered from 0 for success to 5 for bad blocks.
      /// </summary>
      public enum CheckStatus : uint
    {
        CHK_SUCCESS = 0,
        CHK_FAILED = 1,
        CHK_NOT_FIXED = 2,
        CHK_FIXED = 3,
        CHK_MINOR = 4,
        CHK_BAD_BLOCKS = 5
    }
}
