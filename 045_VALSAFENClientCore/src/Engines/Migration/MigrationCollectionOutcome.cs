/*
 * The seven outcomes a migration collection run can report, from SnapshotOff to KeyMissing.
 */
namespace VALSAFEN.Client.Core.Engines.Migration
{
    public enum MigrationCollectionOutcome
    {
        SnapshotOff,
        StillGood,
        RecoveryDataUnavailable,
        Collected,
        Interrupted,
        Failed,
        KeyMissing
    }
}
