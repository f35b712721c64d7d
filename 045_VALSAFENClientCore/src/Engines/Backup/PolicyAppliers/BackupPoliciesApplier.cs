/*
 * Fetches the account's remote backup policies and keeps one scheduled backup task per policy in
 * step with them. RequestAndApply drives the flow. It requests the remote policy, and if none
 * arrive it unschedules everything for the login and stops. Otherwise it removes the file-folder
 * backupset, clears schedules outside the new policy list, and refreshes each policy's task in
 * turn. RefreshScheduledTask builds trigger times from the policy's schedule settings and asks
 * BackupPolicyScheduleChecker whether the existing task needs rescheduling before touching it.
 * UnscheduleAbsentAccounts is a static sweep that drops policy tasks whose login is not in a given
 * set.
 */
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Contracts.Pelnotia.Policy;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using Operations;
using DorbeVex.Client.Library.Core.TaskScheduler;
using System;
using System.Collections.Generic;
using System.Linq;
using DorbeVex.Client.Library.Core;

namespace VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers
{
    public class BackupPoliciesApplier : RemotePolicyApplierBase
    {
        public BackupPoliciesApplier(Account account)
            : base(account)
        {
        }

        public BackupPoliciesApplier(IBackupSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Returns false when the remote response carries no policies, and true after every policy
        /// has been applied. An exception from one policy's refresh leaves this method before the
        /// remaining policies and before the applied notification is raised.
        /// </summary>
        public bool RequestAndApply()
        {
            using (var op = this.Operation(args: new object[] { Account.Login }))
            {
                var remotePolicy = this.RequestRemotePolicy();
                var policies = remotePolicy.NewPolicies;
                if (!policies.AnySafe())
                {
                    Session?.Bus.Event<Info>().Raise(Resources.RemoteBackupPolicyNotSet);
                    op.Info($"No Backup Policies for account {Account.Login}");
                    BackupScheduler.UnscheduleBackupPolicy(Account.Login); //clean
                    return false;
                }

                BackupsetSweeper.RemoveFileFolderBackupset(Account, out _, out _);
                // The incoming policy ids are passed as exceptions, so this cleanup is aimed at
                // tasks of policies the server no longer lists, while the ones about to be
                // refreshed are left for the loop below.
                BackupScheduler.UnscheduleBackupPolicy(Account.Login, exceptPoliciesIds: policies.Select(item => item.PolicyId).ToArray()); //clean
                foreach (PolicyInfo policyInfo in policies)
                {
                    ApplyBackupPolicy(policyInfo);
                }

                Session?.Bus.Event<Info>().Raise(Resources.RemoteBackupPolicyApplied);
                return true;
            }
        }

        private void ApplyBackupPolicy(PolicyInfo policyInfo)
        {
            using (this.Operation(args: new object[] { policyInfo.PolicyName, policyInfo.PolicyId }))
            {
                this.RefreshScheduledTask(policyInfo);
            }
        }

        /// <summary>
        /// A null policyInfo fails the guard before any work is done. Any failure while building
        /// triggers or scheduling is logged with its message and rethrown unchanged.
        /// </summary>
        public void RefreshScheduledTask(PolicyInfo policyInfo)
        {
            using (var op = this.Operation())
            {
                Guard.AgainstNull(policyInfo, nameof(policyInfo));

                try
                {
                    string login = Account.Login;
                    var taskTimes = policyInfo.BackupScheduleSettings.Select(TaskTimeBase.CreateTaskTime).ToArray();

                    var condition = new BackupPolicyScheduleChecker(login, policyInfo.PolicyId, taskTimes);
                    // NoReschedule means the checker found the existing task already fits these
                    // triggers, so nothing is recreated.
                    if (condition.IsNeedToReschedule(null) == ScheduleCheckerBase.RescheduleReasons.NoReschedule)
                    {
                        return;
                    }

                    SetSchedule(policyId: policyInfo.PolicyId, policyName: policyInfo.PolicyName, taskTimes: taskTimes);
                }
                catch (Exception ex)
                {
                    op.Error("Failed to create scheduled task - '{0}'", ex.Message);
                    throw;
                }
            }
        }

        private void SetSchedule(string policyId, string policyName, IReadOnlyCollection<TaskTimeBase> taskTimes)
        {
            var identity = ScheduledTaskIdentity.FromCredentials(null);
            BackupScheduler.ScheduleBackupPolicy(Account.Login, taskTimes, scheduledTaskIdentity: identity, backupPolicyId: policyId, backupPolicyName: policyName);
        }

        /// <summary>
        /// Task names are split on " - " and the second piece is taken as the login, so
        /// "&lt;prefix&gt; - alice - ..." yields alice. The code relies on names that carry the
        /// backup-policy prefix also carrying that separator. Tasks without the prefix are ignored.
        /// </summary>
        public static void UnscheduleAbsentAccounts(HashSet<string> existingAccounts)
        {
            using (Operation.CurrentOrNew
                            .Operation(args: existingAccounts.Select(item => (object)item).ToArray()))
            {
                var targetedTasks = BackupScheduler.LoadAllScheduleTasks();
                foreach (ScheduleTask scheduleTask in targetedTasks)
                {
                    if (scheduleTask.Name.StartsWith(ScheduledTaskNaming.BackupPolicyPrefix))
                    {
                        string accountLogin = scheduleTask.Name.Split(new string[] { " - " })[1];
                        if (!existingAccounts.Contains(accountLogin))
                        {
                            BackupScheduler.UnscheduleBackupPolicy(accountLogin);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gives the base checker the scheduled task of a single backup policy, looked up by login and
    /// policy id.
    /// </summary>
    public sealed class BackupPolicyScheduleChecker : ScheduleCheckerBase
    {
        private string BackupPolicyId { get; }
        public BackupPolicyScheduleChecker(string login, string backupPolicyId, params TaskTimeBase[] triggers) :
            base(login, triggers)
        {
            BackupPolicyId = Guard.AgainstNull(backupPolicyId, nameof(backupPolicyId));
        }

        public override ScheduleTask LoadScheduleTask()
        {
            return BackupScheduler.LoadBackupPolicyTask(Login, BackupPolicyId);
        }
    }
}
