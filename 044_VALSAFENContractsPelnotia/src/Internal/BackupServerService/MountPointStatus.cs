/*
 * Uses the same names and numbers as BackupMetadataServerStatus, from Unknown 0 to Active 3.
 */
namespace VALSAFEN.Contracts.Pelnotia.Internal.BackupServerService
{
    public enum MountPointStatus
    {
        Unknown = 0,
        Dead = 1,
        Passive = 2,
        Active = 3
    }
}
