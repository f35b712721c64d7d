/*
 * Specializes the base schedule checker for online backup: the login and trigger times pass
 * straight to the base, and the saved task is loaded by that login.
 */
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using DorbeVex.Client.Library.Core.TaskScheduler;

namespace VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers
{
    public sealed class OnlineBackupScheduleChecker : ScheduleCheckerBase
    {
        public OnlineBackupScheduleChecker(string login, params TaskTimeBase[] triggers)
            : base(login, triggers)
        {
        }

        public override ScheduleTask LoadScheduleTask()
        {
            return BackupScheduler.LoadOnlineBackupTask(Login);
        }
    }
}
