/*
 * Refreshes an account's recovery data after a backup when the synchronisation marker changed
 * while the backup ran. Watch reads the marker at the start, and TopUp reads it again at the end.
 * If the marker is non-null and different from the start, TopUp runs the refresh once. Failures
 * are only logged, so TopUp never throws to its caller.
 */
using System;
using VALSAFEN.Client.Core.AccountManagement.User;
using Operations;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// Refreshes the recovery data of an account after a backup when a synchronisation was stamped while it ran.
    /// </summary>
    public class RecoveryTailRefresh : Logged
    {
        /// <summary>
        /// Passed with 3 to the default RecoveryService.TryRefresh.
        /// </summary>
        private static readonly TimeSpan RetryAfter = TimeSpan.FromSeconds(10);

        private readonly Account _account;
        private readonly Func<string, DateTime?> _refreshedUtc;
        private readonly Func<Account, bool> _refresh;
        private readonly DateTime? _before;

        /// <summary>
        /// Private; instances come from Watch, which supplies the defaults.
        /// </summary>
        private RecoveryTailRefresh(Account account, Func<string, DateTime?> refreshedUtc, Func<Account, bool> refresh)
        {
            _account = account;
            _refreshedUtc = refreshedUtc;
            _refresh = refresh;

            // Read at the start, so that a later synchronisation is recognised.
            _before = refreshedUtc(account.Login);
        }

        /// <summary>
        /// A null refreshedUtc reads the marker file, and a null refresh uses
        /// RecoveryService.TryRefresh.
        /// </summary>
        public static RecoveryTailRefresh Watch(
            Account account,
            Func<string, DateTime?> refreshedUtc = null,
            Func<Account, bool> refresh = null)
        {
            Guard.AgainstNull(account, nameof(account));

            return new RecoveryTailRefresh(
                account,
                refreshedUtc ?? RecoveryRefreshStamp.TryRead,
                refresh ?? (item => RecoveryService.TryRefresh(item, RetryAfter, 3)));
        }

        /// <summary>Brings the list level if a synchronisation ended while the run was still going.</summary>
        public void TopUp()
        {
            try
            {
                var marker = _refreshedUtc(_account.Login);

                // A missing or unreadable marker, or one equal to the start value, skips the
                // refresh. For example, a marker of 10:00 at start and 10:00 now skips; null at
                // start and 10:05 now refreshes.
                if (marker == null || marker == _before)
                {
                    return;
                }

                using (var op = this.Operation())
                {
                    op.Info("The recovery data of the account [{0}] was synchronised during the backup, so it is brought level once more", _account.Login);

                    // A false result is only warned about; no retry is made here.
                    if (_refresh(_account) == false)
                    {
                        op.Warn("The recovery data of the account [{0}] could not be brought level after the backup", _account.Login);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from reading the marker, ends here as a warning.
                Log.Warn("Could not bring the recovery data level after the backup of the account [{0}]: {1}", _account.Login, e.Message);
            }
        }
    }
}
