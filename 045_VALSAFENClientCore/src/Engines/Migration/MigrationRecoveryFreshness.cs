/*
 * Decides whether an account's recovery data may be collected from, checking in turn that it has
 * been refreshed at least once, is not being refreshed now, and was refreshed within the
 * configured number of hours. Each outcome is logged and returned as a MigrationRecoverySource, of
 * which only the fresh one allows collecting. Both checks are injectable delegates; by default
 * they read the refresh stamp for the login and ask the recovery service whether it is refreshing.
 */
using System;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using Operations;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// Says whether the recovery data of an account is new enough to collect from it.
    /// </summary>
    public class MigrationRecoveryFreshness : Operations.Logger.Logged
    {
        private readonly TimeSpan _goodFor;
        private readonly Func<Account, DateTime?> _lastRefreshUtc;
        private readonly Func<Account, bool> _isSynchronising;

        public MigrationRecoveryFreshness(
            TimeSpan? goodFor = null,
            Func<Account, DateTime?> lastRefreshUtc = null,
            Func<Account, bool> isSynchronising = null)
        {
            _goodFor = goodFor ?? TimeSpan.FromHours(ApplicationSettings.MigrationRecoveryFreshHours);
            _lastRefreshUtc = lastRefreshUtc ?? (account => RecoveryRefreshStamp.TryRead(account.Login));
            _isSynchronising = isSynchronising ?? (account =>
                RecoveryService.Get(account, MigrationRecoveryDatabase.For(account), 10).IsRefreshing);
        }

        public MigrationRecoverySource Of(Account account)
        {
            Guard.AgainstNull(account, nameof(account));

            using (var op = this.Operation())
            {
                var refreshedUtc = _lastRefreshUtc(account);
                if (refreshedUtc == null)
                {
                    op.Info("The recovery data of the account [{0}] has never been synchronised in full, so nothing is collected from it",
                        account.Login);

                    return MigrationRecoverySource.NeverRefreshed();
                }

                // Checked before age, so data being refreshed is reported Busy even when its last
                // stamp is old.
                if (_isSynchronising(account))
                {
                    op.Info("The recovery data of the account [{0}] is being synchronised, so nothing is collected this time",
                        account.Login);

                    return MigrationRecoverySource.Busy(refreshedUtc);
                }

                if (IsTooOld(refreshedUtc.Value))
                {
                    op.Info("The recovery data of the account [{0}] was last synchronised at {1:u}, which is more than {2} ago, so nothing is collected from it",
                        account.Login, refreshedUtc.Value, _goodFor);

                    return MigrationRecoverySource.TooOld(refreshedUtc);
                }

                op.Debug("The recovery data of the account [{0}] was synchronised at {1:u}", account.Login, refreshedUtc.Value);

                return MigrationRecoverySource.Fresh(refreshedUtc);
            }
        }

        private bool IsTooOld(DateTime refreshedUtc)
        {
            // At exactly the window the data is too old: with 24 hours, a refresh 23 hours ago is
            // fresh and one 24 hours ago is not. This uses the real clock, not an injected one.
            return DateTime.UtcNow - refreshedUtc >= _goodFor;
        }
    }
}
