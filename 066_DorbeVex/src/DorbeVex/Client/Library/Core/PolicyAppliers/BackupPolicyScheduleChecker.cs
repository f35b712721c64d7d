/*
 * Decides whether a backup policy's scheduled task must be rescheduled. The base class holds the
 * login and the new triggers, and this class adds the policy id so that LoadScheduleTask fetches
 * the stored task for that login and policy to compare against.
 */
using System;
using VALSAFEN.Client.Core.Schedule;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Common.Scheduler;
using VALSAFEN.Integration.Scheduler2.TaskTimes;

namespace DorbeVex.Client.Library.Core.PolicyAppliers
{
    public sealed class BackupPolicyScheduleChecker : ScheduleCheckerBase
    {
        private readonly string _backupPolicyId;

        public BackupPolicyScheduleChecker(string login, string backupPolicyId, params TaskTimeBase[] triggers)
            : base(login, triggers)
        {
            // A null policy id is rejected here, before any task lookup can use it.
            _backupPolicyId = Guard.AgainstNull(backupPolicyId, "backupId");
        }

        private string GetBackupPolicyId()
        {
            return _backupPolicyId;
        }

        public override ScheduleTask LoadScheduleTask()
        {
            return BackupScheduler.LoadBackupPolicyTask(Login, GetBackupPolicyId());
        }
    }
}
