/*
 * Holds fixed text labels for the backup client's scheduled tasks. There are three creator labels,
 * for online, local and live-protect tasks, and two task names, for live protect and the update
 * notifier.
 */
using System.Security;
using System.Security.Principal;
using JetBrains.Annotations;
using Microsoft.Win32.TaskScheduler;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Pinvoke;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Core.TaskScheduler {
    public static class BackupSchedulerConstants {
        public const string OnlineTasksCreator = "Online Backup Scheduler";
        public const string LocalTasksCreator = "Local Backup Scheduler";
        public const string LiveProtectTaskCreator = "Live Protect Scheduler";
        public const string LiveProtectTaskName = "Online Backup Live Protect";
        public const string UpdateNotifierTaskName = "Online Backup Update Notifier";
    }
}
