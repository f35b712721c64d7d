/*
 * Turns a backup request flagged as a policy backup into the data needed to run it. The
 * constructor checks that the request carries an Id and the BackupPolicy flag. DownloadPolicy
 * loads the requesting account from the local database and fetches that account's remote policies
 * to find the one whose PolicyId equals the request Id. GetThrottlerSettings converts the
 * throttling section of any PolicyInfo, such as the one DownloadPolicy returns, into
 * ThrottlerSettings. The request is the only state, fixed at construction.
 */
using System;
using System.ComponentModel;
using System.Linq;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;
using VALSAFEN.Contracts.Pelnotia.Policy;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Core.PolicyAppliers;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Client.Library.Repositories;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.ObraLio.Exceptions;

namespace DorbeVex.ObraLio
{
    public class BackupPolicySessionFactory
    {
        private readonly Request rq;

        /// <summary>
        /// Rejects a null request, a null or empty Id, and any request whose Type lacks the
        /// BackupPolicy flag, so every instance refers to a policy backup with an Id.
        /// </summary>
        public BackupPolicySessionFactory(Request backupRequest)
        {
            rq = Guard.AgainstNull(backupRequest, "backupRequest");
            Guard.AgainstNullOrEmpty(backupRequest.Id, "backupRequest.Id");

            if (!IsBackupPolicyRequest(backupRequest))
                throw new ArgumentException(string.Format("{0} is not a valid Policy Backup request", backupRequest.Type));
        }

        public Request BackupRequest => rq;

        public string BackupPolicyId => BackupRequest.Id;

        public static bool IsBackupPolicyRequest(Request request)
        {
            Guard.AgainstNull(request, "request");
            // HasFlag is true when BackupPolicy is among several combined flags, so a Type that
            // mixes BackupPolicy with other flags also qualifies.
            return request.Type.HasFlag(BackupType.BackupPolicy);
        }

        public IThrottlerSettings GetThrottlerSettings(PolicyInfo policyInfo)
        {
            Guard.AgainstNull(policyInfo, "policyInfo");

            var policyThrottling = policyInfo.Throttling;
            // A missing or disabled throttling section yields a default ThrottlerSettings rather
            // than an error; the defaults are whatever ThrottlerSettings sets when constructed.
            if (policyThrottling == null || !policyThrottling.Enabled)
                return new ThrottlerSettings();

            long coefficient1;
            // The coefficient brings the policy limit to kilobytes per second: kilobyte limits
            // pass unchanged, megabyte limits are scaled by 1.KB(), and any other unit throws.
            switch (policyThrottling.LimitUnit)
            {
                case UploadSpeedUnit.KiloBytesPerSec:
                    coefficient1 = 1;
                    break;
                case UploadSpeedUnit.MegaBytesPerSec:
                    coefficient1 = (long) 1.KB();
                    break;
                default:
                    throw new InvalidEnumArgumentException(string.Format("Unsupported upload speed unit: {0}", (int) policyThrottling.LimitUnit));
            }

            // Times of day become milliseconds since midnight, for example a TimeFrom of 08:30
            // gives 30,600,000; the largest possible value, just under 86,400,000, fits in an int.
            return new ThrottlerSettings
                   {
                       SpeedThrottlingEnabled = true,
                       SpeedThrottlingKbPerSecond = policyThrottling.Limit*coefficient1,
                       ThrottleAlways = policyThrottling.AlwaysOn,
                       ThrottleFromDay = ToDayOfWeek(policyThrottling.DayOfWeekFrom),
                       ThrottleToDay = ToDayOfWeek(policyThrottling.DayOfWeekTo),
                       ThrottleFromTime = (int) policyThrottling.TimeFrom.TimeOfDay.TotalMilliseconds,
                       ThrottleToTime = (int) policyThrottling.TimeTo.TimeOfDay.TotalMilliseconds
                   };
        }

        /// <summary>
        /// Maps each policy weekday to the matching System.DayOfWeek one by one; a value outside
        /// the seven named days throws InvalidEnumArgumentException instead of being cast.
        /// </summary>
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
                    throw new InvalidEnumArgumentException("source", (int) source, typeof (BackupPolicyDayOfTheWeek));
            }
        }

        /// <summary>
        /// Each call hits both the local account database and the remote server; a missing account
        /// throws AccountNotFoundException, and a null NewPolicies list or no policy with a
        /// matching PolicyId both end in BackupPolicyNotFoundException.
        /// </summary>
        public PolicyInfo DownloadPolicy()
        {
            var accountDal = new AccountRepository(DB.Config());
            Account account = accountDal.Load(BackupRequest.Credo.Login);
            if (account == null)
                throw new AccountNotFoundException("Could not found Account with AccountId: " + BackupRequest.Credo.Login + " in the Database");

            var policyApplier = new BackupPoliciesApplier(account);
            // The null-conditional operator turns a null NewPolicies into a null policyInfo, which
            // the check below handles; with duplicate ids the first match wins.
            PolicyInfo policyInfo = policyApplier.RequestRemotePolicy().NewPolicies
                ?.FirstOrDefault(e => e.PolicyId==BackupRequest.Id);

            if (policyInfo == null)
                throw new BackupPolicyNotFoundException("Could not found Policy with PolicyId: " + BackupRequest.Id +
                                                        " for Account: " + BackupRequest.Credo.Login + " on VALSAFEN Backup server.");
            return policyInfo;
        }
    }
}
