/*
 * Forwards backup scheduling work to a client reached through an SDK communicator: it creates,
 * removes, loads and starts scheduled tasks for online, image-stream, bare-metal, Exchange and MS
 * SQL backups, and starts live protection. Most methods open an operation scope and call
 * ExecuteWithGetNorvolorClient with a lambda. The communicator passes that lambda a client and an
 * identity, and the lambda builds a request, sends it and returns the useful part of the response.
 * Failures inside the scope are logged through the scope and rethrown as a plain Exception
 * carrying a resource message, with the original kept as the inner exception. The communicator is
 * the only shared state; it is created in the constructor and released in Dispose.
 */
using VALSAFEN.SDK;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Common.Scheduler;
using System;
using System.Security.Principal;
using System.Linq;
using System.Collections.Generic;

namespace DorbeVex.Client.Library.Core.TaskScheduler
{
    /// <summary>
    /// Implements IDisposable because it owns the communicator; callers should dispose the engine
    /// once they finish scheduling. Five members (UnscheduleLiveProtect, RunOnlineBackupTask,
    /// ScheduleObraLioServiceStart, LoadLiveProtectTask and the base behaviour they replace) throw
    /// NotSupportedException, so this engine cannot serve those calls.
    /// </summary>
    public class BackupSchedulerEngineWithSDK : BackupSchedulerEngine, IDisposable
    {
        /// <summary>
        /// Created once per engine and reused by every call that reaches the client. It supplies
        /// both the client and the identity placed in each request, so callers never pass an
        /// identity themselves.
        /// </summary>
        private readonly NorvolorSDKCommunicator _communicator;

        /// <summary>
        /// No client call happens here; the communicator is only constructed, and each method later
        /// asks it for a client.
        /// </summary>
        public BackupSchedulerEngineWithSDK()
        {
            _communicator = new NorvolorSDKCommunicator();
        }

        /// <summary>
        /// Asks the client to schedule the update notifier for the given principal. The guard runs
        /// inside the try, so a null or empty principalName is also logged and rethrown as the
        /// generic "cannot set schedule" Exception rather than reaching the caller as the guard's
        /// own exception.
        /// </summary>
        public override void ScheduleUpdateNotifier(string principalName)
        {
            using (var op = this.Operation())
            {
                try
                {
                    Guard.AgainstNullOrEmpty(principalName, "principalName");
                    // The lambda's parameters are supplied by the communicator: cli is the client
                    // used for this call and idn is the identity copied into the request's
                    // Identity field.
                    _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        cli.ScheduleUpdateNotifier(new ScheduleUpdateNotifierRequest
                        {
                            Identity = idn,
                            PrincipalName = principalName,
                        });
                    });
                }
                catch (Exception err)
                {
                    // Logging before the throw means the operation records the original error even
                    // though the caller only sees the wrapper; the original stays reachable
                    // through InnerException.
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Removes the online backup schedule for an account; login is sent as AccountName. As in
        /// the other methods that guard inside the try, an empty login surfaces as the wrapped
        /// Exception.
        /// </summary>
        public override void UnscheduleOnlineBackup(string login)
        {
            using (var op = this.Operation())
            {
                try
                {
                    Guard.AgainstNullOrEmpty(login, "login");
                    _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        cli.UnscheduleOnlineBackup(new UnscheduleOnlineBackupRequest
                        {
                            Identity = idn,
                            AccountName = login,
                        });
                    });
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Always throws; live-protect schedules cannot be removed through this engine.
        /// </summary>
        public override void UnscheduleLiveProtect()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Removes image-stream backup schedules for an account, except for the task names listed
        /// in except.
        /// </summary>
        public override void UnscheduleImageStreamBackup(string login, IReadOnlyCollection<string> except = null)
        {
            using (var op = this.Operation())
            {
                try
                {
                    Guard.AgainstNullOrEmpty(login, "login");
                    // ExcludedTasksNames gets null when except is null and an array copy
                    // otherwise; for example, except = {"A", "B"} sends ["A", "B"], and an empty
                    // collection sends an empty array. The copy is taken when the lambda runs, not
                    // when the method is entered.
                    _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        cli.UnscheduleImageStreamBackup(new UnscheduleImageStreamBackupRequest
                        {
                            Identity = idn,
                            AccountName = login,
                            ExcludedTasksNames = except?.ToArray()
                        });
                    });
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Removes bare-metal backup schedules; backupScheduleTypes selects which kinds are deleted
        /// and defaults to Both.
        /// </summary>
        public override void UnscheduleBaremetalBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Both)
        {
            // The lambda captures these local copies; they hold the parameter values unchanged, so
            // the request carries exactly what the caller passed.
            var login1 = login;
            var backupScheduleTypes1 = backupScheduleTypes;
            using (var op = this.Operation())
            {
                try
                {
                    Guard.AgainstNullOrEmpty(login1, "login");
                    _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        cli.UnscheduleBaremetalBackup(new UnscheduleBaremetalBackupRequest
                        {
                            Identity = idn,
                            AccountName = login1,
                            TypesOfTheSchedulesToDelete = backupScheduleTypes1,
                        });
                    });
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Same flow as UnscheduleBaremetalBackup, but it calls the Exchange removal and sends
        /// TypesOfTheSchedulesToDelete from backupScheduleTypes, default Both.
        /// </summary>
        public override void UnscheduleExchangeBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Both)
        {
            var login1 = login;
            var backupScheduleTypes1 = backupScheduleTypes;
            using (var op = this.Operation())
            {
                try
                {
                    Guard.AgainstNullOrEmpty(login1, "login");
                    _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        cli.UnscheduleExchangeBackup(new UnscheduleExchangeBackupRequest
                        {
                            Identity = idn,
                            AccountName = login1,
                            TypesOfTheSchedulesToDelete = backupScheduleTypes1,
                        });
                    });
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Same flow as the Exchange variant for MS SQL schedules; here the lambda captures the
        /// parameters directly instead of local copies.
        /// </summary>
        public override void UnscheduleMSSqlBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Both)
        {
            using (var op = this.Operation())
            {
                try
                {
                    Guard.AgainstNullOrEmpty(login, "login");
                    _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        cli.UnscheduleMSSqlBackup(new UnscheduleMSSqlBackupRequest
                        {
                            Identity = idn,
                            AccountName = login,
                            TypesOfTheSchedulesToDelete = backupScheduleTypes,
                        });
                    });
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Unlike the other client calls, this opens no operation scope and has no catch. Guard
        /// failures and any exception from the communicator or client reach the caller unchanged
        /// and are not logged here.
        /// </summary>
        public override void RunLiveProtect(string login, string principalName, bool hideInControlPanel)
        {
            Guard.AgainstNullOrEmpty(login, "login");
            Guard.AgainstNullOrEmpty(principalName, "principalName");

            // hideInControlPanel is sent as HideTask, and login and principalName go into
            // AccountName and PrincipalName.
            _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
            {
                cli.RunLiveProtect(new RunLiveProtectRequest
                {
                    Identity = idn,
                    AccountName = login,
                    HideTask = hideInControlPanel,
                    PrincipalName = principalName,
                });
            });
        }

        /// <summary>
        /// Creates or updates the online backup schedule and returns the Result flag from the
        /// client's response. login is not guarded here, so null or empty values are sent as they
        /// are.
        /// </summary>
        public override bool ScheduleOnlineBackup(string login, TaskTimeBase taskTime, ScheduledTaskIdentity scheduledTaskIdentity, bool runWithHighestPrivileges = true)
        {
            using (var op = this.Operation())
            {
                try
                {
                    // ExecuteWithGetNorvolorClient returns whatever the lambda returns, so res is
                    // the response's Result value.
                    var res = _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        var result = cli.ScheduleOnlineBackup(new ScheduleOnlineBackupRequest
                        {
                            AccountName = login,
                            Identity = idn,
                            BackupScheduleLogonInfo = scheduledTaskIdentity,
                            TaskTime = taskTime,
                        });
                        return result.Result;
                    });
                    return res;
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Schedules Exchange backups with separate times for full and incremental runs. The two
        /// TaskTimeBase values map to FullTaskTime and IncrementalTaskTime, so swapping the
        /// arguments swaps the schedules.
        /// </summary>
        public override bool ScheduleExchangeBackup(string login, TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity)
        {
            string login1 = login;
            var scheduledTaskIdentity1 = scheduledTaskIdentity;
            var taskTimeFull1 = taskTimeFull;
            var taskTimeIncremental1 = taskTimeIncremental;
            using (var op = this.Operation())
            {
                try
                {
                    // The captured copies hold the parameter values unchanged; the returned bool
                    // comes straight from the response's Result.
                    var res = _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        var result = cli.ScheduleExchangeBackup(new ScheduleExchangeBackupRequest
                        {
                            AccountName = login1,
                            Identity = idn,
                            BackupScheduleLogonInfo = scheduledTaskIdentity1,
                            FullTaskTime = taskTimeFull1,
                            IncrementalTaskTime = taskTimeIncremental1
                        });
                        return result.Result;
                    });
                    return res;
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, err);
                }
            }
        }

        /// <summary>
        /// MS SQL counterpart of ScheduleExchangeBackup, with the same full and incremental mapping
        /// and the same error wrapping.
        /// </summary>
        public override bool ScheduleMSSqlBackup(string login, TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity)
        {
            using (var op = this.Operation())
            {
                try
                {
                    var res = _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        var result = cli.ScheduleMSSqlBackup(new ScheduleMSSqlBackupRequest
                        {
                            AccountName = login,
                            Identity = idn,
                            BackupScheduleLogonInfo = scheduledTaskIdentity,
                            FullTaskTime = taskTimeFull,
                            IncrementalTaskTime = taskTimeIncremental
                        });
                        return result.Result;
                    });
                    return res;
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Schedules an image-stream backup for a single folder; folderId is sent as FolderId, so
        /// each folder is scheduled through its own call.
        /// </summary>
        public override bool ScheduleImageStreamBackup(string login, TaskTimeBase taskTime, ScheduledTaskIdentity scheduledTaskIdentity,
            string folderId, WindowsIdentity taskIdentity = null)
        {
            string login1 = login;
            var scheduledTaskIdentity1 = scheduledTaskIdentity;
            var taskTime1 = taskTime;
            var folderId1 = folderId;
            using (var op = this.Operation())
            {
                try
                {
                    // The request carries one TaskTime, with no full and incremental split as in
                    // the Exchange, MS SQL and bare-metal methods.
                    var res = _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        var result = cli.ScheduleImageStreamBackup(new ScheduleImageStreamBackupRequest
                        {
                            AccountName = login1,
                            Identity = idn,
                            BackupScheduleLogonInfo = scheduledTaskIdentity1,
                            TaskTime = taskTime1,
                            FolderId = folderId1
                        });
                        return result.Result;
                    });
                    return res;
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Bare-metal counterpart of the full and incremental scheduling methods; it returns the
        /// response's Result flag.
        /// </summary>
        public override bool ScheduleBaremetalBackup(string login, TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity)
        {
            using (var op = this.Operation())
            {
                try
                {
                    var res = _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        var result = cli.ScheduleBaremetalBackup(new ScheduleBaremetalBackupRequest
                        {
                            AccountName = login,
                            Identity = idn,
                            BackupScheduleLogonInfo = scheduledTaskIdentity,
                            IncrementalTaskTime = taskTimeIncremental,
                            FullTaskTime = taskTimeFull
                        });
                        return result.Result;
                    });
                    return res;
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Loads the image-stream schedule for one account and folder, taking the Task property
        /// from the client's response.
        /// </summary>
        public override ScheduleTask LoadImageStreamTask(string login, string folderId)
        {
            var login1 = login;
            var folderId1 = folderId;
            using (var op = this.Operation())
            {
                try
                {
                    var res = _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        return cli.LoadImageStreamBackupSchedule(new ScheduleImageStreamBackupLoadRequest
                        {
                            AccountName = login1,
                            Identity = idn,
                            FolderId = folderId1
                        }).Task;
                    });
                    // The cast to ScheduleTask happens inside the try, so a failure here is
                    // wrapped with the "cannot get schedule" message like any client error.
                    return (ScheduleTask) res;
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotGetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Loads the Exchange full and incremental tasks and repacks them into a
        /// ScheduleFullAndIncrementalTasks object. Load failures use the "cannot get schedule"
        /// message instead of the "cannot set schedule" one.
        /// </summary>
        public override ScheduleFullAndIncrementalTasks LoadExchangeTasks(string login)
        {
            var login1 = login;
            using (var op = this.Operation())
            {
                try
                {
                    var res = _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        var result = cli.LoadExchangeBackupSchedule(new ScheduleLoadRequest
                        {
                            AccountName = login1,
                            Identity = idn
                        });
                        // A new result object is built from the response's Full and Incremental
                        // values; no cast is applied here, unlike LoadMSSqlTasks.
                        return new ScheduleFullAndIncrementalTasks
                        {
                            Full = result.Full,
                            Incremental = result.Incremental
                        };
                    });
                    return res;
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotGetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Same request shape as LoadExchangeTasks, sent to the MS SQL load call.
        /// </summary>
        public override ScheduleFullAndIncrementalTasks LoadMSSqlTasks(string login)
        {
            using (var op = this.Operation())
            {
                try
                {
                    var res = _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        var result = cli.LoadMSSqlBackupSchedule(new ScheduleLoadRequest
                        {
                            AccountName = login,
                            Identity = idn
                        });
                        // Each task is cast to ScheduleTask; a failed cast ends in the wrapped
                        // "cannot get schedule" Exception.
                        return new ScheduleFullAndIncrementalTasks
                        {
                            Full = (ScheduleTask)result.Full,
                            Incremental = (ScheduleTask)result.Incremental
                        };
                    });
                    return res;
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotGetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Returns the single online backup task for the account. The lambda returns the response's
        /// Task, and the cast to ScheduleTask follows outside the lambda but still inside the try.
        /// </summary>
        public override ScheduleTask LoadOnlineBackupTask(string login)
        {
            var login1 = login;
            using (var op = this.Operation())
            {
                try
                {
                    var res = _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        var result = cli.LoadOnlineBackupSchedule(new ScheduleLoadRequest
                        {
                            AccountName = login1,
                            Identity = idn
                        });
                        return result.Task;
                    });
                    return (ScheduleTask) res;
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotGetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Always throws; this engine cannot start the online backup task on demand.
        /// </summary>
        public override void RunOnlineBackupTask(string login)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Bare-metal counterpart of LoadExchangeTasks, sending a ScheduleLoadRequest with the
        /// account and identity.
        /// </summary>
        public override ScheduleFullAndIncrementalTasks LoadBaremetalTasks(string login)
        {
            using (var op = this.Operation())
            {
                try
                {
                    var res = _communicator.ExecuteWithGetNorvolorClient((cli, idn) =>
                    {
                        var result = cli.LoadBaremetalBackupSchedule(new ScheduleLoadRequest
                        {
                            AccountName = login,
                            Identity = idn
                        });
                        return new ScheduleFullAndIncrementalTasks
                        {
                            Full = result.Full,
                            Incremental = result.Incremental
                        };
                    });
                    return res;
                }
                catch (Exception err)
                {
                    op.Error(err);
                    throw new Exception(Resources.BackupSchedulerEngineWithSDK_CannotGetSchedule, err);
                }
            }
        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public override void ScheduleObraLioServiceStart()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws; the live-protect task cannot be loaded through this engine.
        /// </summary>
        public override ScheduleTask LoadLiveProtectTask()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Releases the communicator. Any call made after this point uses a disposed communicator.
        /// </summary>
        public void Dispose()
        {
            _communicator?.Dispose();
        }
    }
}
