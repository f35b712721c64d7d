/*
 * Values are explicit, 1 to 4, so zero has no member.
 */
namespace VALSAFEN.Contracts.Pelnotia.Internal.BackupServerService
{
    public enum MountPointType
    {
        Upload = 1,
        Replication = 2,
        Ori = 3,
        Dfm = 4
    }
}
