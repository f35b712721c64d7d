using System.Collections.Generic;
using System.Security.Principal;
using Operations.Logger;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace DorbeVex.Client.Library.Core.TaskScheduler
{
    /// <summary>
    /// Schedules, loads and removes the backup tasks of an account: online backup, image stream
    /// folders, backup policies, bare metal, Exchange and MS SQL (full and incremental), live
    /// protection, the update notifier and the service start. 045's BackupSchedulerEngineImpl keeps
    /// them in the Windows Task Scheduler; the WithSDK engines ask the service to do it.
    /// </summary>
    public abstract class BackupSchedulerEngine : Logged
    {
        public abstract void ScheduleUpdateNotifier(string principalName, bool skipIfExists);

        public abstract void ScheduleObraLioServiceStart();

        public abstract bool ScheduleOnlineBackup(string login, TaskTimeBase taskTime, ScheduledTaskIdentity scheduledTaskIdentity, bool runWithHighestPrivileges = true);

        public abstract void UnscheduleOnlineBackup(string login);

        public abstract ScheduleTask LoadOnlineBackupTask(string login);

        public abstract void RunOnlineBackupTask(string login);

        public abstract bool ScheduleImageStreamBackup(string login, TaskTimeBase taskTime, ScheduledTaskIdentity scheduledTaskIdentity, string folderId,
            WindowsIdentity taskIdentity = null);

        public abstract void UnscheduleImageStreamBackup(string login, IReadOnlyCollection<string> exceptFolderIds = null);

        public abstract ScheduleTask LoadImageStreamTask(string login, string folderId);

        public abstract bool ScheduleBackupPolicy(string login, IReadOnlyCollection<TaskTimeBase> taskTimes, ScheduledTaskIdentity scheduledTaskIdentity,
            string backupPolicyId, string backupPolicyName, WindowsIdentity taskIdentity);

        public abstract void UnscheduleBackupPolicy(string login, IReadOnlyCollection<string> exceptPoliciesIds = null);

        public abstract ScheduleTask LoadBackupPolicyTask(string login, string policyId);

        public abstract bool ScheduleBaremetalBackup(string login, TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity);

        public abstract void UnscheduleBaremetalBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Full | BackupScheduleTypes.Incremental);

        public abstract ScheduleFullAndIncrementalTasks LoadBaremetalTasks(string login);

        public abstract bool ScheduleExchangeBackup(string login, TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity);

        public abstract void UnscheduleExchangeBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Full | BackupScheduleTypes.Incremental);

        public abstract ScheduleFullAndIncrementalTasks LoadExchangeTasks(string login);

        public abstract bool ScheduleMSSqlBackup(string login, TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity);

        public abstract void UnscheduleMSSqlBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Full | BackupScheduleTypes.Incremental);

        public abstract ScheduleFullAndIncrementalTasks LoadMSSqlTasks(string login);

        public abstract void RunLiveProtect(string login, string principalName, bool hideInControlPanel);

        public abstract void StopLiveProtect(string login = null);

        public abstract ScheduleTask LoadLiveProtectTask();

        public abstract IReadOnlyCollection<ScheduleTask> LoadAllScheduleTasks();
    }
}
