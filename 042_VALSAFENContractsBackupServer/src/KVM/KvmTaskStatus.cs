/*
 * Values are explicit, 0 to 3, so Queued is the default for an unset status.
 */
namespace VALSAFEN.Contracts.BackupServer.KVM
{
    public enum KvmTaskStatus
    {
        Queued = 0,
        Processing = 1,
        Finished = 2,
        Error = 3
    }
}
