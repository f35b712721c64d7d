/*
 * Flags for which backup and snapshot kinds a VSS file specification needs; no member is zero.
 */
namespace Jalderia.Base.Vss
{
   using System;

   [Flags]
   public enum VssFileSpecBackupType
   {
      FullBackupRequired = 0x00000001,
      DifferentialBackupRequired = 0x00000002,
      IncrementalBackupRequired = 0x00000004,
      LogBackupRequired = 0x00000008,
      FullSnapshotRequired = 0x00000100,
      DifferentialSnapshotRequired = 0x00000200,
      IncrementalSnapshotRequired = 0x00000400,
      LogSnapshotRequired = 0x00000800,
      CreatedDuringBackup = 0x00010000,
      /// <summary>
      /// 15 is 0x1 | 0x2 | 0x4 | 0x8, all four backup bits.
      /// </summary>
      AllBackupRequired = 15,
      /// <summary>
      /// 3840 is 0xF00, the OR of the four snapshot bits 0x100 to 0x800.
      /// </summary>
      AllSnapshotRequired = 3840,
   }
}
