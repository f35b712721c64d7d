/*
 * VSS writer states numbered zero to fifteen; Unknown is zero and Stable is one.
 */
namespace Jalderia.Base.Vss
{
   public enum VssWriterState
   {
      Unknown = 0,
      Stable = 1,
      WaitingForFreeze = 2,
      WaitingForThaw = 3,
      WaitingForPostSnapshot = 4,
      WaitingForBackupComplete = 5,
      /// <summary>
      /// Values 6 through 15 are all failure states, so state &gt;= FailedAtIdentify separates them
      /// from the waiting states 2 to 5.
      /// </summary>
      FailedAtIdentify = 6,
      FailedAtPrepareBackup = 7,
      FailedAtPrepareSnapshot = 8,
      FailedAtFreeze = 9,
      FailedAtThaw = 10,
      FailedAtPostSnapshot = 11,
      FailedAtBackupComplete = 12,
      FailedAtPreRestore = 13,
      FailedAtPostRestore = 14,
      FailedAtBackupshutdown = 15
   }
}
