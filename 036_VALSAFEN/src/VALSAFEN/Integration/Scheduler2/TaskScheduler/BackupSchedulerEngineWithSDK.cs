/*
 * Adapts the BackupSchedulerEngine contract to a remote SDK. Each override checks its string
 * arguments, builds a request object and sends it through
 * INorvolorSdkCommunicator.ExecuteWithGetNorvolorClient, whose lambda receives the client and the
 * identity stamped on the request. Local schedule types such as TaskTimeBase,
 * ScheduledTaskIdentity and ScheduleTask become SDK contract types on the way out, and come back
 * from them, through explicit casts. Most methods run inside an Operation scope and rethrow any
 * failure as CannotGetScheduleException through operation.ErrorEx. RunLiveProtect and
 * StopLiveProtect skip that wrapping, three members throw NotSupportedException, and the
 * communicator is the only state, which Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using VALSAFEN.Integration.Scheduler2.Exceptions;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.SDK;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.Tools;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using Operations;

namespace VALSAFEN.Integration.Scheduler2.TaskScheduler
{
    /// <summary>
    /// Forwards every scheduling request to the SDK client through ExecuteWithGetNorvolorClient,
    /// which hands each lambda a client and an identity. Each request carries that identity as its
    /// Identity field. The class keeps no schedule state of its own, so every call is a round trip
    /// to the service.
    /// </summary>
    public sealed class BackupSchedulerEngineWithSDK: BackupSchedulerEngine, IDisposable
    {
        /// <summary>
        /// The only field. It is set once in the constructor and used by every forwarding method,
        /// so all calls made through one engine share this communicator instance.
        /// </summary>
        private readonly INorvolorSdkCommunicator _sdk;
        /// <summary>
        /// The engine takes ownership of the communicator it is given, because Dispose on this
        /// engine disposes it. A caller that passes in a communicator should not go on using it
        /// after disposing the engine.
        /// </summary>
        public BackupSchedulerEngineWithSDK(INorvolorSdkCommunicator sdk)
        {
            // The value returned by AgainstNull is what gets stored. The guard runs at
            // construction, so it is checked once rather than before each call.
            _sdk = sdk.AgainstNull(nameof(sdk));
        }

        /// <summary>
        /// Asks the service to register the update-notifier task for principalName. skipIfExists is
        /// passed through unchanged, so any choice about a task that already exists is made by the
        /// service and not here.
        /// </summary>
        public override void ScheduleUpdateNotifier(string principalName, bool skipIfExists)
        {
            // The operation scope is disposed when the using block ends, and that includes the
            // case where the catch below rethrows.
            using (var operation = this.Operation())
            {
                try
                {
                    // Validation sits inside the try, so whatever AgainstNullOrEmpty throws for a
                    // null or empty name is also wrapped into CannotGetScheduleException and does
                    // not reach the caller as is.
                    principalName.AgainstNullOrEmpty(nameof(principalName));

                    _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        client.ScheduleUpdateNotifier(new ScheduleUpdateNotifierRequest()
                        {
                            Identity = identity,
                            PrincipalName = principalName,
                            SkipIfExists = skipIfExists
                        });
                    });
                }
                catch (Exception ex)
                {
                    // ErrorEx receives the wrapped exception and its return value is what gets
                    // thrown. The original exception goes to the CannotGetScheduleException
                    // constructor, so for every failure in this method, validation included,
                    // callers see that one exception type.
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// Removes the online-backup schedule for the account named by login. It uses the same
        /// wrapping as the schedule methods, so a failed removal also surfaces as
        /// CannotGetScheduleException.
        /// </summary>
        public override void UnscheduleOnlineBackup(string login)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));

                    _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        client.UnscheduleOnlineBackup(new UnscheduleOnlineBackupRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                        });
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// exceptFolderIds lists image-stream tasks to leave in place and is sent as
        /// ExcludedTasksNames. Its default of null sends no exclusion list at all.
        /// </summary>
        public override void UnscheduleImageStreamBackup(string login, IReadOnlyCollection<string>? exceptFolderIds = null)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));

                    _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        // exceptFolderIds?.ToArray() keeps null as null and otherwise copies the
                        // items into a new array. For example, a two-item list becomes a
                        // two-element array, and an empty list becomes an empty array, not null.
                        client.UnscheduleImageStreamBackup(new UnscheduleImageStreamBackupRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                            ExcludedTasksNames = exceptFolderIds?.ToArray()
                        });
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// Same pattern as UnscheduleImageStreamBackup, but exceptPoliciesIds is sent as
        /// ExcludedPoliciesIds and names the backup policies whose schedules are kept.
        /// </summary>
        public override void UnscheduleBackupPolicy(string login, IReadOnlyCollection<string>? exceptPoliciesIds = null)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));

                    _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        // The ?.ToArray() copy behaves as in the image-stream case: null stays
                        // null, and an empty collection becomes an empty array.
                        client.UnscheduleBackupPolicy(new UnscheduleBackupPolicyRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                            ExcludedPoliciesIds = exceptPoliciesIds?.ToArray()
                        });
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// The default Full | Incremental sets both flags, so a call that passes only login asks
        /// for both schedules to be removed. The value is sent unchanged as
        /// TypesOfTheSchedulesToDelete, so passing BackupScheduleTypes.Full alone sends only that
        /// flag.
        /// </summary>
        public override void UnscheduleBaremetalBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Full | BackupScheduleTypes.Incremental)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));

                    _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        client.UnscheduleBaremetalBackup(new UnscheduleBaremetalBackupRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                            TypesOfTheSchedulesToDelete = backupScheduleTypes
                        });
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// Exchange counterpart of UnscheduleBaremetalBackup, with the same Full | Incremental
        /// default and the same unchanged forwarding of the flags.
        /// </summary>
        public override void UnscheduleExchangeBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Full | BackupScheduleTypes.Incremental)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));

                    _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        client.UnscheduleExchangeBackup(new UnscheduleExchangeBackupRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                            TypesOfTheSchedulesToDelete = backupScheduleTypes
                        });
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// MSSql counterpart of the two methods above; backupScheduleTypes travels as
        /// TypesOfTheSchedulesToDelete exactly as given.
        /// </summary>
        public override void UnscheduleMSSqlBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Full | BackupScheduleTypes.Incremental)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));

                    _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        client.UnscheduleMSSqlBackup(new UnscheduleMSSqlBackupRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                            TypesOfTheSchedulesToDelete = backupScheduleTypes
                        });
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// Unlike its neighbours, RunLiveProtect has no try/catch. Validation failures and SDK
        /// errors reach the caller unwrapped rather than as CannotGetScheduleException, although
        /// the operation scope is still disposed.
        /// </summary>
        public override void RunLiveProtect(string login, string principalName, bool hideInControlPanel)
        {
            using (var operation = this.Operation())
            {
                // Both login and principalName are checked before the SDK is touched, so no
                // request is built if either guard throws.
                login.AgainstNullOrEmpty(nameof(login));
                principalName.AgainstNullOrEmpty(nameof(principalName));

                _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                {
                    // hideInControlPanel travels as the request's HideTask field, next to the
                    // account and principal names.
                    client.RunLiveProtect(new RunLiveProtectRequest()
                    {
                        Identity = identity,
                        AccountName = login,
                        HideTask = hideInControlPanel,
                        PrincipalName = principalName
                    });
                });
            }
        }

        /// <summary>
        /// login defaults to null and is then sent as a null AccountName. There is no validation,
        /// no operation scope and no wrapping here, so any exception that comes out of the
        /// communicator reaches the caller directly.
        /// </summary>
        public override void StopLiveProtect(string? login = null)
        {
            _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
            {
                client.StopLiveProtect(new StopLiveProtectRequest()
                {
                    Identity = identity,
                    AccountName = login
                });
            });
        }

        /// <summary>
        /// Returns the Result value of the service's response as the method's bool, so what true or
        /// false means is decided remotely.
        /// </summary>
        public override bool ScheduleOnlineBackup(string login, TaskTimeBase taskTime,
            ScheduledTaskIdentity scheduledTaskIdentity, bool runWithHighestPrivileges = true)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    // Only login is checked here; scheduledTaskIdentity and taskTime go to their
                    // casts without a guard.
                    login.AgainstNullOrEmpty(nameof(login));

                    return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        // The ! on scheduledTaskIdentity only silences the nullable warning and
                        // adds no runtime check. Both casts run inside the lambda and inside the
                        // try, so a conversion failure that escapes the communicator reaches the
                        // catch below and is wrapped like any other error.
                        return client.ScheduleOnlineBackup(new ScheduleOnlineBackupRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                            BackupScheduleLogonInfo = (BackupScheduleLogonInfoContract)scheduledTaskIdentity!,
                            TaskTime = (VALSAFEN.SDK.Contracts.Scheduling.TaskTimeBaseContract)taskTime,
                        }).Result;
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// Takes separate times for the full and incremental runs and sends both in one request, so
        /// a single call sets both Exchange schedules.
        /// </summary>
        public override bool ScheduleExchangeBackup(string login,
            TaskTimeBase taskTimeFull,
            TaskTimeBase taskTimeIncremental,
            ScheduledTaskIdentity scheduledTaskIdentity)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));

                    return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        // Each TaskTimeBase is cast to TaskTimeBaseContract separately, so
                        // taskTimeFull fills FullTaskTime and taskTimeIncremental fills
                        // IncrementalTaskTime.
                        return client.ScheduleExchangeBackup(new ScheduleExchangeBackupRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                            BackupScheduleLogonInfo = (BackupScheduleLogonInfoContract)scheduledTaskIdentity!,
                            FullTaskTime = (VALSAFEN.SDK.Contracts.Scheduling.TaskTimeBaseContract)taskTimeFull,
                            IncrementalTaskTime = (VALSAFEN.SDK.Contracts.Scheduling.TaskTimeBaseContract)taskTimeIncremental,
                        }).Result;
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// MSSql version of ScheduleExchangeBackup: it has the same two task times, the same
        /// logon-info cast and the same bool taken from the response's Result.
        /// </summary>
        public override bool ScheduleMSSqlBackup(
            string login,
            TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental,
            ScheduledTaskIdentity scheduledTaskIdentity)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));

                    return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        return client.ScheduleMSSqlBackup(new ScheduleMSSqlBackupRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                            BackupScheduleLogonInfo = (BackupScheduleLogonInfoContract)scheduledTaskIdentity!,
                            FullTaskTime = (VALSAFEN.SDK.Contracts.Scheduling.TaskTimeBaseContract)taskTimeFull,
                            IncrementalTaskTime = (VALSAFEN.SDK.Contracts.Scheduling.TaskTimeBaseContract)taskTimeIncremental,
                        }).Result;
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// folderId names the image-stream task being scheduled and is the same key that
        /// LoadImageStreamTask looks up. Both login and folderId must pass their guards before the
        /// request is sent.
        /// </summary>
        public override bool ScheduleImageStreamBackup(
            string login,
            TaskTimeBase taskTime,
            ScheduledTaskIdentity scheduledTaskIdentity, 
            string folderId,
            WindowsIdentity? taskIdentity = null)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));
                    folderId.AgainstNullOrEmpty(nameof(folderId));

                    return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        // The request carries only the fields set here; every one of them comes
                        // from the parameters or from the identity supplied by the communicator.
                        return client.ScheduleImageStreamBackup(new ScheduleImageStreamBackupRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                            BackupScheduleLogonInfo = (BackupScheduleLogonInfoContract)scheduledTaskIdentity!,
                            TaskTime = (VALSAFEN.SDK.Contracts.Scheduling.TaskTimeBaseContract)taskTime,
                            FolderId = folderId
                        }).Result;
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// Only login, taskTimes and backupPolicyId are checked. backupPolicyName is sent as given,
        /// and taskTimes gets a null check only, so an empty collection passes.
        /// </summary>
        public override bool ScheduleBackupPolicy(
            string login,
            IReadOnlyCollection<TaskTimeBase> taskTimes,
            ScheduledTaskIdentity scheduledTaskIdentity,
            string backupPolicyId,
            string backupPolicyName,
            WindowsIdentity? taskIdentity)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));
                    taskTimes.AgainstNull(nameof(taskTimes));
                    backupPolicyId.AgainstNullOrEmpty(nameof(backupPolicyId));

                    return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        // Each TaskTimeBase is cast in order into a new array. For example, three
                        // task times give a three-element TaskTimes array, and an empty collection
                        // gives an empty array.
                        return client.ScheduleBackupPolicy(new ScheduleBackupPolicyRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                            BackupScheduleLogonInfo = (BackupScheduleLogonInfoContract)scheduledTaskIdentity!,
                            TaskTimes = taskTimes.Select(item => (VALSAFEN.SDK.Contracts.Scheduling.TaskTimeBaseContract)item).ToArray(),
                            BackupPolicyId = backupPolicyId,
                            BackupPolicyName = backupPolicyName
                        }).Result;
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// Baremetal counterpart of the Exchange and MSSql schedule methods; the full and
        /// incremental times fill the matching request fields.
        /// </summary>
        public override bool ScheduleBaremetalBackup(
            string login,
            TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental,
            ScheduledTaskIdentity scheduledTaskIdentity)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));

                    return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        return client.ScheduleBaremetalBackup(new ScheduleBaremetalBackupRequest
                        {
                            Identity = identity,
                            AccountName = login,
                            BackupScheduleLogonInfo = (BackupScheduleLogonInfoContract)scheduledTaskIdentity!,
                            IncrementalTaskTime = (VALSAFEN.SDK.Contracts.Scheduling.TaskTimeBaseContract)taskTimeIncremental,
                            FullTaskTime = (VALSAFEN.SDK.Contracts.Scheduling.TaskTimeBaseContract)taskTimeFull,
                        }).Result;
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// Looks up the image-stream schedule by login and folderId, then casts the response's Task
        /// to the local ScheduleTask.
        /// </summary>
        public override ScheduleTask LoadImageStreamTask(string login, string folderId)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));
                    folderId.AgainstNullOrEmpty(nameof(folderId));

                    return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        // The ! on Task only suppresses the nullable warning, and no null check is
                        // made before the cast.
                        return (ScheduleTask)client.LoadImageStreamBackupSchedule(new ScheduleImageStreamBackupLoadRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                            FolderId = folderId,
                        }).Task!;
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// Backup-policy counterpart of LoadImageStreamTask, keyed by login and policyId, which is
        /// sent as PolicyId.
        /// </summary>
        public override ScheduleTask LoadBackupPolicyTask(string login, string policyId)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));
                    policyId.AgainstNullOrEmpty(nameof(policyId));

                    return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        return (ScheduleTask)client.LoadBackupPolicySchedule(new ScheduleBackupPolicyLoadRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                            PolicyId = policyId,
                        }).Task!;
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// Takes no account or id filter, because the request carries only the identity. The result
        /// holds whatever schedules the service returns for that identity.
        /// </summary>
        public override IReadOnlyCollection<ScheduleTask> LoadAllScheduleTasks()
        {
            using (var operation = this.Operation())
            {
                try
                {
                    return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        // Tasks are cast one by one into a new array, so an empty response gives
                        // an empty collection and the items keep the order the service sent.
                        return client.LoadAllSchedules(new SchedulesLoadRequest()
                        {
                            Identity = identity
                        }).Tasks.Select(item => (ScheduleTask)item).ToArray();
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// Makes a single service call and splits the response into the Full and Incremental halves
        /// of ScheduleFullAndIncrementalTasks.
        /// </summary>
        public override ScheduleFullAndIncrementalTasks LoadExchangeTasks(string login)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));

                    return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        var response = client.LoadExchangeBackupSchedule(new ScheduleLoadRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                        });

                        // The two halves are cast independently, and neither is checked for null
                        // before its cast.
                        return new ScheduleFullAndIncrementalTasks()
                        {
                            Full = (ScheduleTask)response.Full!,
                            Incremental = (ScheduleTask)response.Incremental!
                        };
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// MSSql version of LoadExchangeTasks: one call, and the response's Full and Incremental
        /// are cast into a new ScheduleFullAndIncrementalTasks.
        /// </summary>
        public override ScheduleFullAndIncrementalTasks LoadMSSqlTasks(string login)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));
                    return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        var response = client.LoadMSSqlBackupSchedule(new ScheduleLoadRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                        });

                        return new ScheduleFullAndIncrementalTasks()
                        {
                            Full = (ScheduleTask)response.Full!,
                            Incremental = (ScheduleTask)response.Incremental!
                        };
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// Loads the online-backup schedule for login and casts the response's Task to
        /// ScheduleTask, with the same unchecked ! as the other single-task loads.
        /// </summary>
        public override ScheduleTask LoadOnlineBackupTask(string login)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));

                    return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        return (ScheduleTask)client.LoadOnlineBackupSchedule(new ScheduleLoadRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                        }).Task!;
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// Always throws NotSupportedException, whatever login is, so code calling through
        /// BackupSchedulerEngine must be ready for it with this engine.
        /// </summary>
        public override void RunOnlineBackupTask(string login)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Baremetal version of LoadExchangeTasks, built the same way from one
        /// LoadBaremetalBackupSchedule response.
        /// </summary>
        public override ScheduleFullAndIncrementalTasks LoadBaremetalTasks(string login)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    login.AgainstNullOrEmpty(nameof(login));

                    return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                    {
                        var response = client.LoadBaremetalBackupSchedule(new ScheduleLoadRequest()
                        {
                            Identity = identity,
                            AccountName = login,
                        });

                        return new ScheduleFullAndIncrementalTasks()
                        {
                            Full = (ScheduleTask)response.Full!,
                            Incremental = (ScheduleTask)response.Incremental!
                        };
                    });
                }
                catch (Exception ex)
                {
                    throw operation.ErrorEx(new CannotGetScheduleException(ex));
                }
            }
        }

        /// <summary>
        /// Always throws NotSupportedException; this engine sends no request for this operation.
        /// </summary>
        public override void ScheduleObraLioServiceStart()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws NotSupportedException, so the live-protect task cannot be read through
        /// this engine even though RunLiveProtect and StopLiveProtect are forwarded.
        /// </summary>
        public override ScheduleTask LoadLiveProtectTask()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Disposes the communicator given to the constructor. Any call made after this goes to an
        /// already-disposed communicator.
        /// </summary>
        public void Dispose()
        {
            _sdk?.Dispose();
        }
    }
}
