/*
 * Compares an existing scheduled task for an account with the triggers and credentials the caller
 * expects, and reports why the task should be recreated. Subclasses supply the task through
 * LoadScheduleTask; the public check loads it, impersonates the given Windows user when one other
 * than Local System is given, then runs the private checks in order: triggers first, then logon
 * type, then a stored credential fingerprint. Impersonation stays active for the whole comparison
 * and is disposed in the finally block.
 */
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.SharedContext.Logging;
using Operations;
using Operations.Logger;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Core.TaskScheduler;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.Client.Core.Secure;

namespace VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers
{
    public abstract class ScheduleCheckerBase : Logged
    {
        /// <summary>
        /// Only NoReschedule means the task can be kept; None is returned when the task and the
        /// expected list both have no triggers, and is logged as needing a reschedule.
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

        protected string Login { get; }

        /// <summary>
        /// Every trigger must be non-null; their order matters, since the comparison goes position
        /// by position.
        /// </summary>
        protected ScheduleCheckerBase(string login, params TaskTimeBase[] triggers)
        {
            Login = System.Guard.AgainstNullOrEmpty(login, nameof(login));

            System.Guard.AgainstNull(triggers, nameof(triggers));
            triggers.ForEach(item => System.Guard.AgainstNull(item, nameof(triggers)));

            Triggers = triggers;
        }

        public IReadOnlyCollection<TaskTimeBase> Triggers { get; }

        /// <summary>
        /// Null credentials or Local System mean the task should run as a service account; other
        /// credentials must match a task with S4U logon type.
        /// </summary>
        public RescheduleReasons IsNeedToReschedule(WindowsCredentials windowsCredentials)
        {
            using (var audit = this.Operation())
            {
                IWindowsUserContext userImpersonation = null;
                // Stays TaskNotExists when no task is found, even after the retry under
                // impersonation.
                var result = RescheduleReasons.TaskNotExists;
                try
                {
                    var task = LoadScheduleTask();
                    if (windowsCredentials != null && !windowsCredentials.IsLocalSystem())
                    {
                        var newData = Impersonate(windowsCredentials);
                        // From here on the credentials carry the name reported under
                        // impersonation, not the login the caller passed.
                        windowsCredentials = newData.Credentials;
                        userImpersonation = newData.UserImpersonation;

                        if (task == null)
                        {
                            // reload schedule task due to SYSTEM user can have no access, and returns null.
                            task = LoadScheduleTask();
                        }
                    }

                    if (task != null)
                    {
                        result = IsNeedToRescheduleExisting(windowsCredentials, task);
                    }
                    else
                    {
                        audit.Info($"Existing OnlineBackup schedule task for account '{Login}' was not found.");
                    }

                    return result;
                }
                finally
                {
                    // Impersonation ends only after all checks have run, so they run as the
                    // impersonated user.
                    userImpersonation?.Dispose();

                    audit.Info(result == RescheduleReasons.NoReschedule
                        ? "Don't need to reschedule."
                        : "We need to reschedule.");
                }
            }
        }

        public abstract ScheduleTask LoadScheduleTask();

        /// <summary>
        /// Virtual so subclasses can change how logon happens; the caller owns and disposes the
        /// returned context.
        /// </summary>
        protected virtual ImpersonationResult Impersonate(WindowsCredentials windowsCredentials)
        {
            var impersonationData = WindowsUserContext.LogonAs(windowsCredentials);
            windowsCredentials = new WindowsCredentials(WindowsUserContext.WhoAmI(), windowsCredentials.Password);
            return new ImpersonationResult(windowsCredentials, impersonationData);
        }

        /// <summary>
        /// Triggers are checked first; credentials are compared only when the triggers match
        /// exactly.
        /// </summary>
        private RescheduleReasons IsNeedToRescheduleExisting(WindowsCredentials windowsCredentials, ScheduleTask task)
        {
            using (var audit = this.Operation())
            {
                var triggers = task.Triggers?.ToArray();
                var expectedTriggers = this.Triggers.ToArray();

                // A task without triggers matches only an empty expected list.
                if (triggers == null)
                {
                    if (expectedTriggers.Any())
                    {
                        audit.Info($"Task Trigger was changed.");
                        return RescheduleReasons.TaskTriggerChanged;
                    }

                    return RescheduleReasons.None;
                }

                if (triggers.Length != expectedTriggers.Length)
                {
                    audit.Info($"Task Trigger was changed.");
                    return RescheduleReasons.TaskTriggerChanged;
                }

                // Pairwise comparison is order-sensitive: [daily, weekly] against [weekly, daily]
                // reports TaskTriggerChanged.
                if (triggers.Where((t, i) => !t.Equals(expectedTriggers[i])).Any())
                {
                    audit.Info($"Task Trigger was changed.");
                    return RescheduleReasons.TaskTriggerChanged;
                }

                return CheckWhenTriggerOk(windowsCredentials, task);
            }
        }

        /// <summary>
        /// Logon types other than ServiceAccount or S4U with user credentials give
        /// LogonTypeUnknown.
        /// </summary>
        private RescheduleReasons CheckWhenTriggerOk(WindowsCredentials windowsCredentials, ScheduleTask task)
        {
            using (var audit = this.Operation())
            {
                if (windowsCredentials == null || windowsCredentials.IsLocalSystem())
                {
                    return CheckWhenSystemAccount(task);
                }

                // A task that still runs as a service account but now has user credentials must be
                // recreated.
                if (task.LogonType == ScheduleTask.LogonTypes.ServiceAccount)
                {
                    audit.Info($"Logon type was changed from {TaskLogonType.ServiceAccount} to {TaskLogonType.Password}.");
                    return RescheduleReasons.LogonTypeChanged;
                }

                if (task.LogonType == ScheduleTask.LogonTypes.S4U)
                {
                    return CheckWhenUserAccount(windowsCredentials, task);
                }

                audit.Info($"Unsupported schedule task logon type ({task.LogonType}).");
                return RescheduleReasons.LogonTypeUnknown;
            }
        }

        /// <summary>
        /// Keeps the task only when it already uses the ServiceAccount logon type.
        /// </summary>
        private RescheduleReasons CheckWhenSystemAccount(ScheduleTask task)
        {
            using (var audit = this.Operation())
            {
                if (task.LogonType == ScheduleTask.LogonTypes.ServiceAccount)
                {
                    audit.Info($"Task time and logon type {TaskLogonType.ServiceAccount} equals to already existing.");
                    return RescheduleReasons.NoReschedule;
                }

                audit.Info($"Logon type was changed from {task.LogonType} to {TaskLogonType.ServiceAccount}.");
                return RescheduleReasons.LogonTypeChanged;
            }
        }

        private RescheduleReasons CheckWhenUserAccount(WindowsCredentials windowsCredentials, ScheduleTask task)
        {
            using (var audit = this.Operation())
            {
                // Empty task data or data that fails to unprotect both give
                // CredentialsRestoreFailed rather than an exception.
                if (string.IsNullOrEmpty(task.Data))
                {
                    audit.Warn("Cannot check existing schedule task for credentials.");
                    return RescheduleReasons.CredentialsRestoreFailed;
                }

                string data;
                try
                {
                    data = ProtectString.Unprotect(task.Data);
                }
                catch (Exception)
                {
                    audit.Warn("Cannot check existing schedule task for credentials.");
                    return RescheduleReasons.CredentialsRestoreFailed;
                }

                // For "DOM\bob" with password "pw", the hash code of "DOM\bob*pw" is turned into
                // decimal text and must equal the unprotected data exactly.
                var newData = (windowsCredentials.DomainAndLogin + "*" + windowsCredentials.Password).GetHashCode().ToString();
                if (newData == data)
                {
                    audit.Info("Task time, and task credentials equals to already existing.");
                    return RescheduleReasons.NoReschedule;
                }

                audit.Info("Task credentials was changed.");
                return RescheduleReasons.TaskCredentialsChanged;
            }
        }

        /// <summary>
        /// Pairs the credentials seen after logon with the impersonation context that
        /// IsNeedToReschedule disposes.
        /// </summary>
        protected sealed class ImpersonationResult
        {
            public ImpersonationResult(WindowsCredentials credentials, IWindowsUserContext userImpersonation)
            {
                Credentials = credentials;
                UserImpersonation = userImpersonation;
            }

            public WindowsCredentials Credentials { get; }

            public IWindowsUserContext UserImpersonation { get; }
        }
    }
}
