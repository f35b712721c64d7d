/*
 * Applies the backup policies that the server returns for one account by rescheduling the matching
 * backup tasks. RequestAndApply fetches the policy list and handles the empty and non-empty cases
 * differently. With no policies, it notifies the session and unschedules the account's backup
 * policy tasks. Otherwise it removes the file-folder backupset, calls the scheduler's unschedule
 * with the new policy ids, and refreshes each policy in turn. Refreshing compares the policy's
 * triggers with the stored task through BackupPolicyScheduleChecker and reinstalls the task only
 * when a reschedule is reported. The static UnscheduleAbsentAccounts removes backup policy tasks
 * whose login is not in a given set.
 */
using System;
using System.Linq;
using VALSAFEN.Contracts.Pelnotia.Policy;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.Core.User;
using OperationExt = global::Operations.OperationExt;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using Resources = VALSAFEN.Client.Core.Properties.Resources;
using DorbeVex.Common.Scheduler;
using DorbeVex.Common;
using System.Collections.Generic;

namespace DorbeVex.Client.Library.Core.PolicyAppliers
{
    public class BackupPoliciesApplier : RemotePolicyApplierBase
    {
        public BackupPoliciesApplier(Account account) : base(account) { }

        public BackupPoliciesApplier(IBackupSession session) : base(session) { }
        
        public bool RequestAndApply()
        {
            using (var operation = OperationExt.Operation(this, 0L, "Apply backup policy from server", Operations.ReportLogModes.All, Operations.Logger.LogLevel.Debug, null, false, Account.Login))
            {
                var policies = RequestRemotePolicy().NewPolicies;
                // With no remote policies, the tasks are unscheduled by login alone and false is
                // returned; Session may be null, in which case no notification is raised.
                if (!policies.AnySafe())
                {
                    Session?.Bus.Event<Events.Notifications.Info>().Raise(Resources.RemoteBackupPolicyNotSet);
                    operation.Info("No remote backup policies found for account: " + Account.Login); 
                    BackupScheduler.UnscheduleBackupPolicy(Account.Login);
                    return false;
                }

                // file-folder backup
                BackupsetSweeper.RemoveFileFolderBackupset(Account, out _, out _);

                // The login is passed together with the ids of every policy just received.
                BackupScheduler.UnscheduleBackupPolicy(Account.Login, policies.Select(p => p.PolicyId).ToArray());

                foreach (PolicyInfo policyInfo in policies)
                {
                    // An exception from one policy propagates out of the loop, so later policies
                    // are not applied and no "applied" notification is raised.
                    ApplyPolicy(policyInfo);
                }

                Session?.Bus.Event<Events.Notifications.Info>().Raise(Resources.RemoteBackupPolicyApplied);

                return true;
            }
        }

        private void ApplyPolicy(PolicyInfo newPolicy)
        {
            using (OperationExt.Operation(this, 0L, "BackupPoliciesApplier.ApplyPolicy", Operations.ReportLogModes.All, Operations.Logger.LogLevel.Debug, null, false, newPolicy.PolicyName, newPolicy.PolicyId))
            {
                RefreshScheduledTask(newPolicy);
            }
        }

        public void RefreshScheduledTask(PolicyInfo policyInfo)
        {
            using (var operation = OperationExt.Operation(this, 0L, "BackupPoliciesApplier.RefreshScheduledTask", Operations.ReportLogModes.All, Operations.Logger.LogLevel.Debug, null, false))
            {
                Guard.AgainstNull(policyInfo, "policyInfo");

                try
                {
                    var login = Account.Login;

                    // Each schedule setting of the policy is turned into one trigger.
                    var triggers = policyInfo.BackupScheduleSettings.Select(TaskTimeBase.CreateTaskTime).ToArray();
                    // The checker loads the stored task for this login and policy id and compares
                    // it with the new triggers.
                    var reason = new BackupPolicyScheduleChecker(login, policyInfo.PolicyId, triggers).IsNeedToReschedule(null);
                    // Only NoReschedule leaves the existing task untouched; every other reason
                    // reinstalls it.
                    if (reason == ScheduleCheckerBase.RescheduleReasons.NoReschedule) // no updates
                        return;

                    ReinstallScheduledTask(policyInfo.PolicyId, policyInfo.PolicyName, triggers);
                }
                catch (Exception ex)
                {
                    // The failure is logged with the exception message, then rethrown unchanged to
                    // the caller.
                    operation.Error("Refresh schedule failed for policy, reason: {0}", ex.Message);
                    throw;
                }
            }
        }

        private void ReinstallScheduledTask(string policyId, string policyName, IReadOnlyCollection<TaskTimeBase> triggers)
        {
            // The task identity is built from null credentials rather than from the account.
            var taskIdentity = ScheduledTaskIdentity.FromCredentials(null);
            BackupScheduler.ScheduleBackupPolicy(Account.Login, triggers, taskIdentity, policyId, policyName);
        }

        public static void UnscheduleAbsentAccounts(HashSet<string> existingAccounts)
        {
            // The logins of the existing accounts are passed to the operation as its arguments.
            using (OperationExt.Operation(Operations.Operation.CurrentOrNew, 0L, "UnscheduleAbsentAccounts", Operations.ReportLogModes.All, Operations.Logger.LogLevel.Debug, null, false, existingAccounts.Select(c => (object)c).ToArray()))
            {
                var scheduleTasks = BackupScheduler.LoadAllScheduleTasks();
                foreach (ScheduleTask scheduleTask in scheduleTasks)
                {
                    if (scheduleTask.Name.StartsWith(ScheduledTaskNaming.BackupPolicyPrefix))
                    {
                        // The login is taken as the text between the first and second colon of the
                        // task name; a prefixed name with no colon would throw here.
                        string login = scheduleTask.Name.Split(':')[1];
                        // Membership uses the set's own comparer, so whether the login match
                        // ignores case depends on how the caller built the set.
                        if (!existingAccounts.Contains(login))
                            BackupScheduler.UnscheduleBackupPolicy(login);
                    }
                }
            }
        }
    }
}
