/*
 * Bit flags for VSS backup schema features, combined with bitwise OR; Undefined is zero.
 */
namespace Jalderia.Base.Vss
{
   using System;

   [Flags]
   public enum VssBackupSchema
   {
      Undefined = 0x00000000,
      Differential = 0x00000001,
      Incremental = 0x00000002,
      ExclusiveIncrementalDifferential = 0x00000004,
      Log = 0x00000008,
      Copy = 0x00000010,
      TimeStamped = 0x00000020,
      LastModify = 0x00000040,
      Lsn = 0x00000080,
      WriterSupportsNewTarget = 0x00000100,
      WriterSupportsRestoreWithMove = 0x00000200,
      IndependentSystemState = 0x00000400,
      /// <summary>
      /// Bit 0x800 has no member here; values jump from IndependentSystemState at 0x400 to
      /// RollForwardRestore at 0x1000.
      /// </summary>
      RollForwardRestore = 0x00001000,
      RestoreRename = 0x00002000,
      AuthoritativeRestore = 0x00004000,
      WriterSupportsParallelRestores = 0x00008000
   }
}
