/*
 * Specializes the server scheduler wizard step for Exchange backups. Each override passes the
 * step's account login or credentials to the Exchange-specific BackupScheduler calls that save,
 * load, remove or start scheduled backups. SaveTask builds daily full and incremental schedules
 * from the step's settings, logs any failure and returns false. Submit runs the base submission
 * first, then sends a configured-backupset event on a background task.
 */
#region Usings
using System;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.AccountManagement.User;
using System.Threading.Tasks;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.Integration.Scheduler2.Exceptions;
using VALSAFEN.Client.Core.Engines.Recovery.CM;
using VALSAFEN.Integration.Scheduler2.Settings;
using DorbeVex.Client.Library.Core.TaskScheduler;
using SchedulingSettings = VALSAFEN.Integration.Scheduler2.Settings.SchedulingSettings;
#endregion

namespace DorbeVex.Client.Library.Wizards.Steps
{
    public class ExchangeSchedulerStep :
        ServerSchedulerStep
    {
        public ExchangeSchedulerStep() 
        {
        }

        protected override bool SaveTask()
        {
            try
            {
                var identity = ScheduledTaskIdentity.FromCredentials(WindowsCredentials);

                // Null means no full schedule. Otherwise full backups start at StartTime and
                // repeat every FullBackupDaysInterval days.
                var fullTaskTimes =
                    !EnableFullSchedule
                        ? null
                        : new TaskTimeDaily(StartTime,
                                            FullBackupDaysInterval,
                                            SchedulingSettings.TimeFormat);

                // When full backups are also scheduled, the first incremental run is moved one
                // incremental interval later. For example, a StartTime on day 1 with a 2-day
                // interval gives a first incremental on day 3.
                var incTaskTimes
                    = !EnableIncrementalSchedule
                          ? null
                          : new TaskTimeDaily(EnableFullSchedule ? StartTime.AddDays(IncrementalBackupDaysInterval) : StartTime,
                                              IncrementalBackupDaysInterval,
                                              SchedulingSettings.TimeFormat);
                var account = StepContext.Account;

                BackupScheduler.ScheduleExchangeBackup(account.Login,
                                                    fullTaskTimes,
                                                    incTaskTimes,
                                                    identity);
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from the identity, the schedule construction or the scheduler call
                // all end here, so callers learn of failure only through the return value.
                SysLog.Error(ex, ex.Message);
                return false;
            }
        }

        protected override void StartBackup()
        {
            BackupScheduler.StartExchangeBackup(StepContext.Account.Credentials,
                                           BackupSessionId);
        }

        protected override ScheduleFullAndIncrementalTasks LoadTasks()
        {
            return BackupScheduler.LoadExchangeTasks(StepContext.Account.Login);
        }

        public override void Submit()
        {
            base.Submit();

            // The event is sent on a separate task after base.Submit has finished, so Submit does
            // not wait for it.
            Task.Factory.StartNew(() =>
            {
                var sender = new CentralManagementEventSender(StepContext.Account);
                sender.SendBackupsetIsConfiguredEvent(BackupType.Exchange, null, BackupSessionId.Value);
            });
        }
         protected override void UnSchedule()
        {
           // Removes every schedule type for the account's login.
           BackupScheduler.UnscheduleExchangeBackup(this.StepContext.Account.Login, BackupScheduleTypes.All);
        }

    }
}
