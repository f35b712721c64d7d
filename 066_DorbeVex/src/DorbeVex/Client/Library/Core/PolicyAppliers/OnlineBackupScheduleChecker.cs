/*
 * Specializes the base schedule checker so that the task it checks is the online backup task
 * stored for one login.
 */
using VALSAFEN.Client.Core.Schedule;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Common.Scheduler;
using VALSAFEN.Integration.Scheduler2.TaskTimes;

namespace DorbeVex.Client.Library.Core.PolicyAppliers
{
    public sealed class OnlineBackupScheduleChecker : ScheduleCheckerBase
    {
        public OnlineBackupScheduleChecker(string login, params TaskTimeBase[] triggers) : base(login, triggers)
        {
        }

        public override ScheduleTask LoadScheduleTask()
        {
            // The loaded task is returned unchanged, with no filtering or null check in this
            // method.
            ScheduleTask task = BackupScheduler.LoadOnlineBackupTask(Login);
            return task;
        }
    }
}
