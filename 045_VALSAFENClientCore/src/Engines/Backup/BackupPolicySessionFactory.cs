/*
 * Checks that a backup request is a backup-policy request, fetches the policy assigned to the
 * request's account, and turns that policy's upload throttling into throttler settings. The
 * constructor rejects a request without an Id or without the BackupPolicy type flag, so every
 * later call can rely on both. DownloadPolicy loads the account from the local database, gets the
 * policies through BackupPoliciesApplier.RequestRemotePolicy, and picks the one whose PolicyId
 * equals the request Id. GetThrottlerSettings takes such a PolicyInfo and uses ToDayOfWeek to
 * convert its day range.
 */
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;
using VALSAFEN.Contracts.Pelnotia.Policy;
using VALSAFEN.SharedEverywhere;
using DorbeVex.ObraLio.Contracts;
using System;
using System.ComponentModel;
using System.Linq;
using DorbeVex.ObraLio.Exceptions;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public class BackupPolicySessionFactory
    {
        public BackupPolicySessionFactory(Request backupRequest)
        {
            // The checks run in order (null request, then empty Id, then wrong type), and each
            // throws before the instance exists.
            BackupRequest = Guard.AgainstNull(backupRequest, nameof(backupRequest));
            Guard.AgainstNullOrEmpty(backupRequest.Id, nameof(backupRequest.Id));
            if (!IsBackupPolicyRequest(backupRequest))
            {
                throw new ArgumentException($"Invalid BackupType {backupRequest.Type}");
            }
        }

        public Request BackupRequest { get; }

        public string BackupPolicyId => BackupRequest.Id;

        public static bool IsBackupPolicyRequest(Request request)
        {
            Guard.AgainstNull(request, nameof(request));
            // HasFlag accepts any Type that includes BackupPolicy, even when it is combined with
            // other flags.
            return request.Type.HasFlag(BackupType.BackupPolicy);
        }

        public IThrottlerSettings GetThrottlerSettings(PolicyInfo policyInfo)
        {
            Guard.AgainstNull(policyInfo, nameof(policyInfo));

            var throttling = policyInfo.Throttling;
            // Missing or disabled throttling yields a fresh ThrottlerSettings with its own
            // defaults, and LimitUnit is never examined on this path.
            if (throttling == null || !throttling.Enabled)
            {
                return new ThrottlerSettings();
            }

            long throttlerUnit;
            switch (throttling.LimitUnit)
            {
                case UploadSpeedUnit.Kilobytes:
                    // The limit is stored in kilobits per second (Kilobytes and Megabytes are the
                    // client's names for the wire's Kbit and Mbit), so a Kilobytes limit is used as
                    // is and a Megabytes limit is scaled by 1.KB(); for example a limit of 5 in
                    // Megabytes becomes 5 * 1.KB().
                    throttlerUnit = 1;
                    break;
                case UploadSpeedUnit.Megabytes:
                    throttlerUnit = 1.KB();
                    break;
                default:
                    // An undefined LimitUnit fails the whole call instead of falling back to some
                    // speed.
                    throw new InvalidEnumArgumentException($"Unknown UploadSpeedUnit {(int)throttling.LimitUnit}");
            }

            // The multiplier scales the raw limit, so a limit of 5 in Kilobytes stays 5. The time
            // window keeps only the time of day as milliseconds since midnight and drops the date,
            // so a TimeFrom of 22:30 becomes 81,000,000.
            return new ThrottlerSettings()
            {
                SpeedThrottlingEnabled = true,
                SpeedThrottlingKbPerSecond = throttling.Limit * throttlerUnit,
                ThrottleAlways = throttling.AlwaysOn,
                ThrottleFromDay = ToDayOfWeek(throttling.DayOfWeekFrom),
                ThrottleToDay = ToDayOfWeek(throttling.DayOfWeekTo),
                ThrottleFromTime = (int)throttling.TimeFrom.TimeOfDay.TotalMilliseconds,
                ThrottleToTime = (int)throttling.TimeTo.TimeOfDay.TotalMilliseconds
            };
        }

        public static DayOfWeek ToDayOfWeek(BackupPolicyDayOfTheWeek source)
        {
            switch (source)
            {
                case BackupPolicyDayOfTheWeek.Sunday:
                    return DayOfWeek.Sunday;
                case BackupPolicyDayOfTheWeek.Monday:
                    return DayOfWeek.Monday;
                case BackupPolicyDayOfTheWeek.Tuesday:
                    return DayOfWeek.Tuesday;
                case BackupPolicyDayOfTheWeek.Wednesday:
                    return DayOfWeek.Wednesday;
                case BackupPolicyDayOfTheWeek.Thursday:
                    return DayOfWeek.Thursday;
                case BackupPolicyDayOfTheWeek.Friday:
                    return DayOfWeek.Friday;
                case BackupPolicyDayOfTheWeek.Saturday:
                    return DayOfWeek.Saturday;
                default:
                    // Any value outside the seven named days throws, with the bad numeric value in
                    // the exception.
                    throw new InvalidEnumArgumentException(nameof(source), (int)source, typeof(BackupPolicyDayOfTheWeek));
            }
        }

        public PolicyInfo DownloadPolicy()
        {
            // The account is looked up by the request's login in the local database, not by the
            // policy Id.
            var repository = new AccountRepository(DB.DB.Config());
            var account = repository.Load(this.BackupRequest.Credo.Login);
            if (account == null)
            {
                throw new AccountNotFoundException("Account " + BackupRequest.Credo.Login + " was not found");
            }

            var applier = new BackupPoliciesApplier(account);
            var localPolicies = applier.RequestRemotePolicy().NewPolicies;

            // NewPolicies may be null. The null-conditional makes that case end in the same
            // BackupPolicyNotFoundException as a list without a matching PolicyId. If several
            // entries match, the first one is used.
            var policyInfo = localPolicies?.FirstOrDefault(item => item.PolicyId == this.BackupRequest.Id);
            if (policyInfo == null)
            {
                throw new BackupPolicyNotFoundException($"Backup Policy {this.BackupRequest.Id} not assigned to account {BackupRequest.Credo.Login}.");
            }

            return policyInfo;
        }
    }
}
