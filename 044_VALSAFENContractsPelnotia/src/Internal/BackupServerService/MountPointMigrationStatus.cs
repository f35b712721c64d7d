/*
 * Migration states are numbered 0 to 2 in order, and SetMountPointMigrationStatus takes them.
 */
namespace VALSAFEN.Contracts.Pelnotia.Internal.BackupServerService
{
    public enum MountPointMigrationStatus
    {
        NotMigrated = 0,
        BeingMigrated = 1,
        AlreadyMigrated = 2
    }
}
