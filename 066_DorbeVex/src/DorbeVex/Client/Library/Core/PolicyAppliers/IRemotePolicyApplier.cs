/*
 * Fetches a backup policy response from a remote source; it also implements ILogged.
 */
namespace DorbeVex.Client.Library.Core.PolicyAppliers
{
    using VALSAFEN.Contracts.Pelnotia.BackupPolicy;
    using Operations.Logger;

    public interface IRemotePolicyApplier : ILogged
    {
        GetBackupPolicyResponse RequestRemotePolicy();
    }
}
