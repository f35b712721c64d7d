/*
 * Decides whether a scheduled backup task must be recreated by comparing the stored task against
 * the expected triggers and credentials, and reports the outcome as a RescheduleReasons value.
 * IsNeedToReschedule loads the task through the abstract LoadScheduleTask. For a non-LocalSystem
 * user it impersonates that user first and retries the load under that identity.
 * DoCheckIfNeedToReschedule then compares triggers by position and only afterwards hands off to
 * the credential check, which branches on the task's logon type. The impersonation context stays
 * open for the whole check and is disposed at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;
using VALSAFEN.SharedContext.Logging;
using Operations;
using Operations.Logger;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.UI.Tools;
using DorbeVex.Common.Scheduler;
using VALSAFEN.Integration.Scheduler2.TaskTimes;

namespace DorbeVex.Client.Library.Core.PolicyAppliers
{
    public abstract class ScheduleCheckerBase : Logged
    {
        /// <summary>
        /// NoReschedule is the only value logged as "NO". None is returned when the task has no
        /// trigger list and none is expected, and the credentials are then not checked.
        /// </summary>
        public enum RescheduleReasons
        {
            None,
            NoReschedule,
            TaskNotExists,
            TaskTriggerChanged,
            TaskCredentialsChanged,
            LogonTypeChanged,
            LogonTypeUnknown,
            CredentialsRestoreFailed
        }

        private readonly string login;
        private readonly IReadOnlyCollection<TaskTimeBase> triggers;

        public abstract ScheduleTask LoadScheduleTask();

        /// <summary>
        /// Both the login and every single trigger are validated up front. The params array itself
        /// is kept as Triggers.
        /// </summary>
        protected ScheduleCheckerBase(string login, params TaskTimeBase[] triggers)
        {
            this.login = Guard.AgainstNullOrEmpty(login, nameof(login));

            Guard.AgainstNull(triggers, nameof(triggers));
            triggers.ForEach(x => Guard.AgainstNull(x, nameof(triggers)));
            this.triggers = triggers;
        }

        protected string Login
        {
            get { return login; }
        }

        public IReadOnlyCollection<TaskTimeBase> Triggers
        {
            get { return triggers; }
        }

        public RescheduleReasons IsNeedToReschedule(WindowsCredentials windowsCredentials)
        {
            using (var op = Log.Operation("Checking if need to reschedule"))
            {
                IWindowsUserContext context = null;
                // Stays TaskNotExists when no task is found, and also when an exception escapes,
                // which is then rethrown after the finally block logs it.
                var ret = RescheduleReasons.TaskNotExists;
                try
                {
                    var task = LoadScheduleTask();

                    if (windowsCredentials != null && !windowsCredentials.IsLocalSystem())
                    {
                        (windowsCredentials, context) = Impersonate(windowsCredentials);

                        // The load is retried under the impersonated identity only when the first
                        // attempt found nothing.
                        if (task == null)
                        {
                            task = LoadScheduleTask();
                        }
                    }

                    if (task != null)
                    {
                        ret = DoCheckIfNeedToReschedule(windowsCredentials, task);
                    }
                    else
                    {
                        op.Info($"Task for {Login} not exists");
                    }

                    return ret;
                }
                finally
                {
                    // The context is disposed only after the check, so the whole check runs under
                    // the impersonated identity.
                    if (context != null)
                    {
                        context.Dispose();
                    }

                    op.Info(ret == RescheduleReasons.NoReschedule ? "NO" : "NEED TO");
                }
            }
        }

        /// <summary>
        /// Can be overridden. The caller owns the returned context and must dispose it to end the
        /// logon. The login is replaced by WhoAmI's answer while the password is kept.
        /// </summary>
        public virtual (WindowsCredentials windowsCredentials, IWindowsUserContext context) Impersonate(
            WindowsCredentials windowsCredentials)
        {
            var context = WindowsUserContext.LogonAs(windowsCredentials);
            var whoAmI = WindowsUserContext.WhoAmI();
            windowsCredentials = new WindowsCredentials(whoAmI, windowsCredentials.Password);
            return (windowsCredentials, context);
        }

        private RescheduleReasons DoCheckIfNeedToReschedule(WindowsCredentials windowsCredentials, ScheduleTask task)
        {
            using (var op = Log.Operation())
            {
                // Triggers are compared by position, so a task holding [A,B] against settings
                // [B,A] yields TaskTriggerChanged.
                var triggersInTask = task.Triggers?.ToArray();
                var triggersInClienScheduleSettings = Triggers.ToArray();

                // A task with no trigger list passes only when no triggers are expected, and that
                // case returns None without checking credentials.
                if (triggersInTask == null)
                {
                    if (triggersInClienScheduleSettings.Any())
                    {
                        op.Info("Triggers changed");
                        return RescheduleReasons.TaskTriggerChanged;
                    }

                    return RescheduleReasons.None;
                }
                else
                {
                    // Checking the length first also keeps the index i valid in the positional
                    // comparison below.
                    if (triggersInTask.Length != triggersInClienScheduleSettings.Length)
                    {
                        op.Info("Triggers changed");
                        return RescheduleReasons.TaskTriggerChanged;
                    }

                    if (triggersInTask
                        .Where((trgTask, i) => !trgTask.Equals(triggersInClienScheduleSettings[i]))
                        .Any())
                    {
                        op.Info("Triggers changed");
                        return RescheduleReasons.TaskTriggerChanged;
                    }
                }

                // Credentials are checked only once every trigger matches.
                return CheckCredentialsIfNeedToReschedule(windowsCredentials, task);
            }
        }

        private RescheduleReasons CheckCredentialsIfNeedToReschedule(WindowsCredentials windowsCredentials,
                                                                     ScheduleTask task)
        {
            using (var op = Log.Operation("Check credentials if need to reschedule"))
            {
                // Null credentials are treated the same as LocalSystem.
                var isLocalSystem = windowsCredentials == null || windowsCredentials.IsLocalSystem();

                if (isLocalSystem)
                {
                    return CheckIfNeedToRescheduleForLocalSystemLogonType(task);
                }

                // A user account on a task that runs as a service account means the logon type
                // must change.
                if (task.LogonType == ScheduleTask.LogonTypes.ServiceAccount)
                {
                    op.Info(
                        $"Task LogonType changed from {TaskLogonType.ServiceAccount} to {TaskLogonType.Password}");
                    return RescheduleReasons.LogonTypeChanged;
                }

                // Only InteractiveToken tasks go on to the credential hash check; any other logon
                // type is reported as unknown.
                if (task.LogonType == ScheduleTask.LogonTypes.InteractiveToken)
                {
                    return CheckIfNeedToRescheduleForInteractiveTokenLogonType(windowsCredentials, task);
                }

                op.Info($"Task has unknown LogonType: {task.LogonType}");
                return RescheduleReasons.LogonTypeUnknown;
            }
        }

        private RescheduleReasons CheckIfNeedToRescheduleForLocalSystemLogonType(ScheduleTask task)
        {
            using (var op = Log.Operation())
            {
                // For LocalSystem, only a ServiceAccount task avoids a reschedule.
                if (task.LogonType == ScheduleTask.LogonTypes.ServiceAccount)
                {
                    op.Info($"Using LogonType {TaskLogonType.ServiceAccount}");
                    return RescheduleReasons.NoReschedule;
                }

                op.Info(
                    $"Task LogonType changed from {task.LogonType} to {TaskLogonType.ServiceAccount}");
                return RescheduleReasons.LogonTypeChanged;
            }
        }

        private RescheduleReasons CheckIfNeedToRescheduleForInteractiveTokenLogonType(
            WindowsCredentials windowsCredentials,
            ScheduleTask task)
        {
            using (var op = Log.Operation())
            {
                // Missing or unreadable stored data forces a reschedule rather than an error.
                if (task.Data.IsNullOrEmpty())
                {
                    op.Warn("Failed to restore credentials hash. Initiating reschedule process...");
                    return RescheduleReasons.CredentialsRestoreFailed;
                }

                string savedHash;
                try
                {
                    savedHash = ProtectString.Unprotect(task.Data);
                }
                catch (Exception)
                {
                    op.Warn("Failed to restore credentials hash. Initiating reschedule process...");
                    return RescheduleReasons.CredentialsRestoreFailed;
                }

                // The hash is taken from "domain-and-login|password" as a decimal string and
                // compared ordinally with the unprotected stored value; for example, equal text on
                // both sides yields NoReschedule.
                var credsHash = (windowsCredentials.DomainAndLogin + "|" + windowsCredentials.Password)
                   .GetHashCode()
                   .ToString();
                if (credsHash == savedHash)
                {
                    op.Info("Task has same credentials hash");
                    return RescheduleReasons.NoReschedule;
                }

                op.Info("Task has credentials hash mismatch");
                return RescheduleReasons.TaskCredentialsChanged;
            }
        }
    }
}
