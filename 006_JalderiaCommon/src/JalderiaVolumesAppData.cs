/*
 * Serializable enums and metadata structs that describe backup items at the root, disk, volume and
 * VSS level, each level with its own metadata struct. Volume metadata refers to other items
 * through Guid arrays and holds layout numbers, flags and an open property Hashtable.
 */
using System;
using System.Collections.Generic;
using Jalderia.Base;
using Jalderia.Base.Storage;
using System.Collections;
using System.ComponentModel;

namespace Jalderia.Common
{
    [Serializable]
    public enum JalderiaVolumesAppBackupTraits
    {
        /// <summary>
        /// The values are single bits, but the enum has no [Flags], so a combined value such as
        /// SystemState | FitForReplica (3) formats as the number 3 rather than as both names.
        /// </summary>
        None = 0x00,
        SystemState = 0x00000001,
        FitForReplica = 0x00000002,
    }
    
    [Serializable]
    [Flags]
    public enum JalderiaVolumesAppVolumeItemFlags : ushort
    {
        /// <summary>
        /// A Flags enum on ushort whose bits combine, for example System | Boot = 0x0003; each
        /// named bit carries a Description text.
        /// </summary>
        None = 0x0000,
        [Description("System")] System = 0x0001,
        [Description("Boot")] Boot = 0x0002,
        [Description("Oem")] Oem = 0x0004,
        [Description("Msr")] Msr = 0x0008,
        [Description("Contain Files")] ContainFiles = 0x0010,
        [Description("Efi")] Efi = 0x0020,
    }

    [Serializable]
    public enum JalderiaVolumesAppVolumeItemMetadataProps
    {
        /// <summary>
        /// Implicit values are Uuid 0, PartitionOffset 1, Letter 2, Label 3 and UuidString 4. The
        /// lowercase label and uuid are aliases of 3 and 0, so formatting 0 or 3 may yield either
        /// spelling.
        /// </summary>
        Uuid,
        PartitionOffset,
        Letter,
        Label,
        UuidString,
        label = Label,
        uuid = Uuid,
    }

    #region JalderiaVolumesAppItemMetadata implementation

    [Serializable]
    public struct JalderiaVolumesAppRootItemMetadata
    {
        public JalderiaVolumesAppBackupTraits backupTraits;
    }

    [Serializable]
    public struct JalderiaVolumesAppDiskItemMetadata
    {
        public uint diskNumber;
    }

    [Serializable]
    public struct JalderiaVolumesAppVolumeItemMetadata
    {
        public Guid[] diskItems;
        public uint diskNumber;
        public uint partitionNumber;
        public Guid[] linkedVolumeItems;
        public FileSystemType fileSystem;
        public ulong totalClusters;
        public ulong freeClusters;
        public uint clusterSize;
        public JalderiaVolumesAppVolumeItemFlags flags;
        public Hashtable properties;
        public ulong partitionSize;
    }

    [Serializable]
    public struct JalderiaVolumesAppVssItemMetadata
    {
        public string backupMetatadataDocument;
        public KeyValuePair<string, string>[] writerMetadataDocuments;
    }

    #endregion // JalderiaVolumesAppItemMetadata implementation
}
