namespace Jalderia.Base.Storage
{
   using System;

   /// <summary>
   /// Identifies the type of a storage element
   /// </summary>
   [Serializable]
   public enum DataContainerType
   {
      /// <summary>
      /// Values are implicit (Disk 0, Partition 1, File 2). The type is serializable, so inserting
      /// a member above another renumbers the ones below it.
      /// </summary>
      Disk,
      Partition,
      File
   }

   /// <summary>
   /// Defines the formats of a storage stream types.
   /// </summary>
   [Serializable]
   public enum DataStreamType
   {
      /// <summary>
      /// Values are implicit, 0 to 4 in declaration order. Append new members at the end so
      /// existing numbers keep their meaning.
      /// </summary>
      File,
      Disk,
      PhysicalDisk,
      Layout,
      MetaItems,
   }

   /// <summary>
   /// Identifies data storage items, input and output by backup jobs
   /// </summary>
   [Serializable]
   public enum DataItemType
   {
      /// <summary>
      /// Undefined item
      /// </summary>
      Unknown = 0,

      /// <summary>
      /// Supports the Jalderia.Base.Data.Partition interface
      /// </summary>
      Disk = 1,

      /// <summary>
      /// Supports the Jalderia.Base.Data.Partition interface
      /// </summary>
      Volume = 2,

      /// <summary>
      /// Content of the Mbr sector, reference to the parent is required to restore
      /// </summary>
      Mbr = 3,

      /// <summary>
      /// Vm configuration file, xml format
      /// </summary>
      VmConfig = 4,

      /// <summary>
      /// Instance of the Jalderia.Base.Report class
      /// </summary>
      Report = 5,

      /// <summary>
      /// Binary representation of the Jalderia.Base.Data.VolumeHeader class
      /// </summary>
      Index = 6,

      /// <summary>
      /// Change block tracking svi data.
      /// </summary>
      [Obsolete]
      Cbt = 7,

      /// <summary>
      /// Vm nvram 
      /// </summary>
      VmNvram = 8,

      /// <summary>
      /// Vm configuration file, in vmx format
      /// </summary>
      Vmx = 9,

      /// <summary>
      /// From here on, members carry no doc comment. Value 13 is never assigned, so a stored 13
      /// matches no member.
      /// </summary>
      VmBackupManifest = 10,

      VssMetaInfo = 11,

      EsxConfig = 12,

      /// <summary>
      /// This is 14, not 13. Do not give 13 to a new member without checking whether stored data
      /// already uses it.
      /// </summary>
      ExchangeMetadata = 14,
   }

   /// <summary>
   /// Specifies the data storage type: local disk, network share, etc...
   /// </summary>
   [Serializable]
   public enum StorageMediumType : long
   {
      /// <summary>
      /// Values after Disk are implicit: Esx 1, Report 2, Remote 3, Network 4, Removable 5. Value 6
      /// is skipped because GenericDisk is pinned to 7, and HyperV follows as 8.
      /// </summary>
      Disk = 0,
      Esx,
      Report,
      Remote,
      Network,
      Removable,
      GenericDisk = 7,
      HyperV,
   }

   [Serializable]
   [Flags]
   public enum DataCatalogState : long
   {
      /// <summary>
      /// Each state is its own bit, so states combine. For example, ReadLock | RepairPending = 9.
      /// Test for a state with a bitwise AND, not with equality.
      /// </summary>
      None = 0,
      ReadLock = 1,
      WriteLock = 2,
      DeleteSessionsPending = 4,
      RepairPending = 8,
      RebuildPending = 16,
      WriteLocked = WriteLock,
      Locked = ReadLock | WriteLock,
   }

   [Serializable]
   public enum DataCatalogProperties
   {
      /// <summary>
      /// This enum is not marked [Flags], so a combined value such as 3 has no member name.
      /// </summary>
      None = 0,
      MacAddresses = 1,
      SymmetricKey = 2,
        LocalElement = 3,
   }

   /// <summary>
   /// Provides data verification mode.
   /// </summary>
   public enum IntegrityCheckMode
   {
      /// <summary>
      /// Undefined is 0 and is the default value of a field of this type. Low, Medium and High
      /// follow as 1, 2 and 3 in increasing strength.
      /// </summary>
      Undefined = 0,
      /// <summary>
      /// Process data without any verification.
      /// </summary>
      Low,

      /// <summary>
      /// Compare data with stored fingerprints. Faster than the High mode.
      /// </summary>
      Medium,

      /// <summary>
      /// Verify the transformed data with stored fingerprints
      /// </summary>
      High
   }

   public enum IntegrityCheckState
   {
      /// <summary>
      /// Undefined is 0, so an unset field reads as Undefined rather than Valid or Invalid.
      /// </summary>
      Undefined,
      Valid,
      Invalid,
      Proceeding,
   }
}
