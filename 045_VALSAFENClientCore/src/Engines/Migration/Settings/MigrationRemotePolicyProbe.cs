using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;
using System;

namespace VALSAFEN.Client.Core.Engines.Migration.Settings
{
    /// <summary>
    /// Tells whether there is a remote policy waiting for the account.
    /// </summary>
    public class MigrationRemotePolicyProbe : RemotePolicyApplierBase
    {
        private readonly bool _polled;

        public MigrationRemotePolicyProbe(Account account, bool? polled = null)
            : base(account)
        {
            _polled = polled ?? ApplicationSettings.PollRemotePolicy;
        }

        /// <summary>
        /// Whether a remote policy is present, or that it cannot be told because the remote
        /// policy is not polled or the server gave no usable answer.
        /// </summary>
        public MigrationPolicyPresence Ask()
        {
            // When the remote policy is not polled, the server is never asked.
            if (!_polled)
            {
                return MigrationPolicyPresence.NotPolled;
            }

            var response = RequestRemotePolicy();

            // Any answer other than RemotePolicy, including no answer at all, leaves presence
            // unknown rather than absent.
            if (response == null || response.ResultCode != GetBackupPolicyResult.RemotePolicy)
            {
                return MigrationPolicyPresence.Unknown;
            }

            // Either new policies or account policy info counts as a policy being present.
            var policies = response.NewPolicies.AnySafe() || response.AccountBackupPolicyInfo != null;

            return policies ? MigrationPolicyPresence.Present : MigrationPolicyPresence.None;
        }
    }
}
