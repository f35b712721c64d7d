/*
 * Remembers, for each login and part (snapshot or settings), the latest UTC moment that part was
 * collected or handed over, and treats it as fresh until the validity window has passed.
 * MigrationPass asks IsFresh before collecting and calls Mark or MarkNow afterwards, while
 * IsWorthAPass and Describe combine the same check with the account's enabled features. The
 * records are concurrent dictionaries keyed without regard to case, so logins differing only in
 * case share one entry. The clock can be injected, and the records live only as long as this
 * instance.
 */
using System;
using System.Collections.Concurrent;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.Pelnotia.Migration;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// How long a handed over snapshot or collected settings of one account are not collected again by this session.
    /// </summary>
    public class MigrationCollectionGate
    {
        private readonly TimeSpan _validFor;
        private readonly Func<DateTime> _utcNow;

        /// <summary>
        /// One record per part; RecordOf sends Snapshot to this record and every other part to the
        /// settings record.
        /// </summary>
        private readonly ConcurrentDictionary<string, DateTime> _snapshot = NewRecord();
        private readonly ConcurrentDictionary<string, DateTime> _settings = NewRecord();

        public MigrationCollectionGate(TimeSpan? validFor = null, Func<DateTime> utcNow = null)
        {
            // The window defaults to the configured number of hours; with 24 hours, a part marked
            // at 08:00 stays fresh until just before 08:00 the next day.
            _validFor = validFor ?? TimeSpan.FromHours(ApplicationSettings.MigrationDiffValidHours);
            _utcNow = utcNow ?? (() => DateTime.UtcNow);
        }

        public bool IsWorthAPass(Account account)
        {
            Guard.AgainstNull(account, nameof(account));

            var features = account.EnabledFeatures;

            // True when at least one enabled part is not fresh; a part switched off at the server
            // never makes a pass worthwhile, so an account with both parts off gives false.
            return (features.MigrationSnapshot && !IsFresh(account.Login, MigrationPart.Snapshot))
                || (features.MigrationSettings && !IsFresh(account.Login, MigrationPart.Settings));
        }

        /// <summary>
        /// What a pass would be able to do for the account.
        /// </summary>
        public string Describe(Account account)
        {
            Guard.AgainstNull(account, nameof(account));

            var features = account.EnabledFeatures;

            return StandingOf(account.Login, MigrationPart.Snapshot, features.MigrationSnapshot)
                + "; " + StandingOf(account.Login, MigrationPart.Settings, features.MigrationSettings);
        }

        public bool IsFresh(string login, MigrationPart part)
        {
            var collectedUtc = CollectedUtc(login, part);
            // Strict less-than: at exactly the collected moment plus the window the part is no
            // longer fresh. A moment later than now gives a negative age and so counts as fresh.
            return collectedUtc != null && _utcNow() - collectedUtc.Value < _validFor;
        }

        public DateTime? CollectedUtc(string login, MigrationPart part)
        {
            Guard.AgainstNullOrEmpty(login, nameof(login));
            // TryGetValue yields a plain DateTime, so it is cast to DateTime? to let a login with
            // no record come back as null.
            return RecordOf(part).TryGetValue(login, out var moment) ? (DateTime?)moment : null;
        }

        public DateTime? GoodUntilUtc(string login, MigrationPart part)
        {
            var collectedUtc = CollectedUtc(login, part);
            var validFor = _validFor;
            return collectedUtc == null ? (DateTime?)null : collectedUtc.Value + validFor;
        }

        public void Mark(string login, MigrationPart part, DateTime collectedUtc)
        {
            Guard.AgainstNullOrEmpty(login, nameof(login));

            // Keeps the later of the stored and the new moment, so a late mark never shortens
            // freshness: a stored 10:00 and a new 09:00 leave 10:00.
            RecordOf(part).AddOrUpdate(login, collectedUtc, (_, known) =>
                collectedUtc > known ? collectedUtc : known);
        }

        public void MarkNow(string login, MigrationPart part)
        {
            Mark(login, part, _utcNow());
        }

        /// <summary>
        /// For an account that dropped from the migration plan, so that one of the same name that
        /// comes and goes again is collected as if it were new rather than as if it were still good.
        /// </summary>
        public void Forget(string login)
        {
            Guard.AgainstNullOrEmpty(login, nameof(login));

            // Both parts are cleared together; a login with no record in either is simply ignored.
            _snapshot.TryRemove(login, out _);
            _settings.TryRemove(login, out _);
        }

        private string StandingOf(string login, MigrationPart part, bool switchedOn)
        {
            var snapshot = part == MigrationPart.Snapshot;

            if (!switchedOn)
            {
                // Being switched off is reported before freshness, so a leftover record of a part
                // now off is not mentioned.
                return snapshot ? "the snapshot is switched off at the server" : "the settings are switched off at the server";
            }

            if (!IsFresh(login, part))
            {
                return snapshot ? "the snapshot is due" : "the settings are due";
            }

            // Invariant culture with the "u" format gives sortable universal time ending in "Z",
            // whatever the machine's locale.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                snapshot
                    ? "the snapshot was handed over at {0:u} and is not collected again before {1:u}"
                    : "the settings were collected at {0:u} and are not collected again before {1:u}",
                CollectedUtc(login, part), GoodUntilUtc(login, part));
        }

        private ConcurrentDictionary<string, DateTime> RecordOf(MigrationPart part)
        {
            return part == MigrationPart.Snapshot ? _snapshot : _settings;
        }

        private static ConcurrentDictionary<string, DateTime> NewRecord()
        {
            // Ordinal and case-insensitive, matching the way logins are compared elsewhere in the
            // pass.
            return new ConcurrentDictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        }
    }
}
