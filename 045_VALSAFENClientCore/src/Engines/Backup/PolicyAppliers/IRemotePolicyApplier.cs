/*
 * Contract for requesting the backup policy from the server; implementations also take part in
 * logging through ILogged.
 */
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;

namespace VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers
{
    public interface IRemotePolicyApplier : Operations.Logger.ILogged
    {
        GetBackupPolicyResponse RequestRemotePolicy();
    }
}
