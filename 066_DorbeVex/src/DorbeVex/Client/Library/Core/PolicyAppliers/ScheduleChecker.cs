/*
 * Decides whether the scheduled backup task for one login has to be created or re-registered, and
 * returns the reason as a RescheduleReasons value. IsNeedToReschedule loads the task, impersonates
 * the user when non-system credentials are given, and then hands off to the internal checks. Those
 * checks run in a fixed order: first the task's first trigger time, then the logon type, and last
 * a hash of the login and password compared with the decrypted task Data. The impersonation
 * context stays open through every check and is disposed only at the end.
 */
using System;
using VALSAFEN.Client.Core.Secure;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Core.TaskScheduler;

using Microsoft.Win32.TaskScheduler;

using Operations;
using Operations.Logger;

using DorbeVex.Common.Scheduler;
using VALSAFEN.Integration.Scheduler2.TaskTimes;

namespace DorbeVex.Client.Library.Core.PolicyAppliers
{
	/// <summary>
	/// Login and expected trigger time are fixed at construction, but the task is looked up again
	/// on every call, so one instance can be checked repeatedly.
	/// </summary>
	public class ScheduleChecker
	{
		#region fields and properties

		/// <summary>
		/// Serves both as the task lookup key and as the name shown in log messages.
		/// </summary>
		private readonly string login;
		/// <summary>
		/// Compared against the task's first trigger time; any mismatch forces a reschedule before
		/// credentials are looked at.
		/// </summary>
		private readonly TaskTimeBase taskTime;

		public ScheduleChecker(string login, TaskTimeBase taskTime)
		{
			// The values returned by the Guard helpers are what get stored.
			this.login = Guard.AgainstNullOrEmpty(login, "login");
			this.taskTime = Guard.AgainstNull(taskTime, "taskTime");
		}

		/// <remarks>
		/// required for unit-tests
		/// </remarks>
		public TaskTimeBase TaskTime => this.taskTime;

		#endregion

		/// <summary>
		/// NoReschedule is the only value meaning the task is current; None is not returned by any
		/// method here.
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
			CredentialsRestoreFailed,
		}

		/// <summary>
		/// The finally block logs success only for NoReschedule, so a missing task and every other
		/// reason are logged as FAILED.
		/// </summary>
		public RescheduleReasons IsNeedToReschedule(WindowsCredentials windowsCredentials)
		{
			using (var operation = this.Operation(
				Constants.Directories.CORE + "Starting ScheduleChecker::IsNeedToReschedule...",
				mode: ReportLogModes.Context))
			{
				// Stays null unless impersonation happens, which is why disposal uses the
				// null-conditional call.
				IWindowsUserContext userContext = null;
				// Starting at TaskNotExists means the missing-task path needs no extra assignment.
				var result = RescheduleReasons.TaskNotExists;
				try
				{
					// This first lookup runs under the current identity.
					var scheduleTask = LoadScheduleTask(this.login);
					// Null or LocalSystem credentials skip impersonation and later take the
					// system-account branch of IsTaskTriggerCorrect.
					if (windowsCredentials != null && !WindowsCredentialsHelpers.IsLocalSystem(windowsCredentials))
					{
						(windowsCredentials, userContext) = Impersonate(windowsCredentials);
						// after IWindowsUserContext.LogonAs ( Impersonate-ing login user) we can find task of login user which we've not found before impersonate
						// so we need to find and load task now
						if (scheduleTask == null)
						{
							scheduleTask = LoadScheduleTask(this.login);
						}
					}
					
					if (scheduleTask != null)
					{
						// The credentials passed on are the ones rewritten by Impersonate, so the
						// hash is built from the domain-qualified login.
						result = IsNeedToRescheduleInternal(windowsCredentials, scheduleTask);
					}
					else
					{
						operation.Info(Constants.Directories.CORE + $"Task '{this.login}' not exists, so they need to create it");
					}
					return result;
				}
				finally
				{
					// Disposing here ends impersonation only after every check, including the
					// decryption of task Data, has run in the user's context.
					userContext?.Dispose();
					operation.Info(result == RescheduleReasons.NoReschedule 
						? Constants.Directories.CORE + "Successfully completed!" 
						: Constants.Directories.CORE + "FAILED!");
				}
			}
		}
		
		/// <remarks>
		/// required for unit-tests
		/// will make virtual for mocking and replace original when it'll need in unit-tests, only
		/// </remarks>
		public virtual (WindowsCredentials windowsCredentials, IWindowsUserContext userContext) Impersonate(WindowsCredentials windowsCredentials)
		{
			// The returned context belongs to the caller, who must dispose it to end the logon.
			var userContext = WindowsUserContext.LogonAs(windowsCredentials);
			// in case if input user name has not domain specifier (username part of windows login looks beginning as `\login` or `login`)
			// then it's converted to login like `hostname\login`, so we need to update input credentials with login converted to domain
			var windowsUser = WindowsUserContext.WhoAmI();
			// Only the user name is replaced, by the WhoAmI result; the password carries over. For
			// example, "login" becomes "hostname\login".
			windowsCredentials = new WindowsCredentials(windowsUser, windowsCredentials.Password);
			return (windowsCredentials, userContext);
		}

		/// <remarks>
		/// required for unit-tests
		/// will make virtual for mocking and replace original when it'll need in unit-tests, only
		/// </remarks>
		public virtual ScheduleTask LoadScheduleTask(string login)
		{
			// A null result is treated by IsNeedToReschedule as a missing task.
			var taskManager = BackupScheduler.LoadOnlineBackupTask(login);
			return taskManager;
		}

		private RescheduleReasons IsNeedToRescheduleInternal(WindowsCredentials windowsCredentials, ScheduleTask scheduleTask)
		{
			using (var operation = this.Operation(
				Constants.Directories.CORE + "Starting ScheduleChecker::IsNeedToRescheduleInternal...",
				mode: ReportLogModes.Context))
			{
				// The trigger is checked before the logon type, so a changed trigger takes
				// precedence over every credential outcome.
				var taskTime = scheduleTask.GetTaskFirstTime();
				// The static object.Equals treats two nulls as equal and one null as unequal;
				// otherwise it defers to the stored TaskTime's Equals.
				if (!Equals(this.TaskTime, taskTime))
				{
					operation.Info(Constants.Directories.CORE + "SKIP IsEqualCredentials checking & return true with TaskTriggerChanged [Trigger changed]");
					return RescheduleReasons.TaskTriggerChanged; // reschedule if trigger changed
				}
				return IsTaskTriggerCorrect(windowsCredentials, scheduleTask);
			}
		}
		
		private RescheduleReasons IsTaskTriggerCorrect(WindowsCredentials windowsCredentials, ScheduleTask scheduleTask)
		{
			using (var operation = this.Operation(
				Constants.Directories.CORE + "Starting ScheduleChecker::IsTaskTriggerCorrect...",
				mode: ReportLogModes.Context))
			{
				// Null credentials are handled the same way as the LocalSystem account.
				var isLocalSystem = windowsCredentials == null || WindowsCredentialsHelpers.IsLocalSystem(windowsCredentials);
				if (isLocalSystem)	// logon as System account
				{
					return IsTaskTriggerCorrectForTaskUpdate(scheduleTask);
				}
				// For a real user account, an S4U task is reported as LogonTypeChanged. Only
				// InteractiveTokenOrPassword goes on to the credential comparison, and any other
				// type yields LogonTypeUnknown.
				if (scheduleTask.LogonType == ScheduleTask.LogonTypes.S4U)
				{
					operation.Info(Constants.Directories.CORE + $"SKIP IsEqualCredentials checking & return true with LogonTypeChanged [task.LogonType = {TaskLogonType.S4U}, expected = {TaskLogonType.InteractiveTokenOrPassword}]");
					return RescheduleReasons.LogonTypeChanged; // reschedule if task has S4U type logon
				}
				if (scheduleTask.LogonType == ScheduleTask.LogonTypes.InteractiveTokenOrPassword)
				{
					return IsCredentialsValid(windowsCredentials, scheduleTask);
				}
				operation.Info(Constants.Directories.CORE + $"SKIP IsEqualCredentials checking & return true with LogonTypeUnknown [task.LogonType = {scheduleTask.LogonType}]");
				return RescheduleReasons.LogonTypeUnknown;	// reschedule if has invalid logon type (other LogonTypes)
			}
		}

		/// <summary>
		/// This mirrors the user-account branch: for the system account S4U is the expected type,
		/// and every other type must be converted.
		/// </summary>
		private RescheduleReasons IsTaskTriggerCorrectForTaskUpdate(ScheduleTask scheduleTask)
		{
			using (Operation operation = this.Operation(Constants.Directories.CORE + 
				$"Starting {nameof(ScheduleChecker)}::{nameof(IsTaskTriggerCorrectForTaskUpdate)}...", mode: ReportLogModes.Context))
			{
				if (scheduleTask.LogonType == ScheduleTask.LogonTypes.S4U)
				{
					operation.Info(Constants.Directories.CORE + $"SKIP IsEqualCredentials checking & return false [task.LogonType = {scheduleTask.LogonType}, expected = {TaskLogonType.S4U}]");
					return RescheduleReasons.NoReschedule; // reschedule not needed if task has S4U type logon
				}
				else
				{
					operation.Info(Constants.Directories.CORE + $"SKIP IsEqualCredentials checking & return true with LogonTypeChanged [task.LogonType = {scheduleTask.LogonType}, expected = {TaskLogonType.S4U}]");
					return RescheduleReasons.LogonTypeChanged; // reschedule is required if converting from Password mode to S4U mode
				}
			}
		}

		private RescheduleReasons IsCredentialsValid(WindowsCredentials windowsCredentials, ScheduleTask scheduleTask)
		{
			using (Operation operation = this.Operation(Constants.Directories.CORE + 
				$"Starting {nameof(ScheduleChecker)}::{nameof(IsCredentialsValid)}...", mode: ReportLogModes.Context))
			{
				// The same warning is logged on both CredentialsRestoreFailed paths: when Data is
				// empty and when it cannot be unprotected.
				const string credentialsAlert =
					"[!!!ALERT!!!] Check user credentials to use for BackupAgent task scheduling. NOTE: This check required to delete stored Windows credentials and]\n" +
					"[!!!ALERT!!!] restore them from correct user's because they couldn't restore from usual place.                                                     ]\n" +
					"[!!!ALERT!!!] ---------------------------------------------------------------------------------------------------------------------------     ]\n" +
					"[!!!ALERT!!!] On this agent crypt/encrypt Windows credentials by [Data Protection API - DPAPI] and store encrypted them in Windows task     ]\n" +
					"[!!!ALERT!!!] scheduler folder in registry to BackupAgent task in property [Task.DATA]. Tha [DPAPI] crypt Windows credentials for Windows user   ]\n" +
					"[!!!ALERT!!!] that is present at moment of crypting operation. So, if task scheduler will be re-registered by another user then this Windows      ]\n" +
					"[!!!ALERT!!!] credentials property [Task.DATA] in Windows task scheduler folder in registry cannot be decrypted with error like                ]\n" +
					"[!!!ALERT!!!] [Exception: Failed to unprotect provided string, IDispBooleans: 21/24/0x80090010].                                                     ]";

				// With no stored Data there is nothing to decrypt, so the method returns before
				// calling Unprotect.
				if (string.IsNullOrEmpty(scheduleTask.Data))
				{
					operation.Warn(credentialsAlert);
					return RescheduleReasons.CredentialsRestoreFailed;
				}

				var taskWindowsCredentialsHash = string.Empty;
				try
				{
					// Any exception from Unprotect is turned into CredentialsRestoreFailed instead
					// of propagating.
					taskWindowsCredentialsHash = ProtectString.Unprotect(scheduleTask.Data);
				}
				catch (Exception)
				{
					operation.Warn(credentialsAlert);

					return RescheduleReasons.CredentialsRestoreFailed;
				}

				var windowsLoginHash = (windowsCredentials.DomainAndLogin + "_" + windowsCredentials.Password).GetHashCode().ToString();

				if (windowsLoginHash == taskWindowsCredentialsHash)
				{
					operation.Info(Constants.Directories.CORE + "Credentials are equal --> no reschedule required");
					return RescheduleReasons.NoReschedule;
				}

				operation.Info(Constants.Directories.CORE + "Credentials are not equal --> reschedule required");
				// Any mismatch, including Data that decrypts to something other than a hash, leads
				// to re-registration.
				return RescheduleReasons.TaskCredentialsChanged;
			}
		}
	}
}
