/*
 * Forwards backup-schedule requests (schedule, unschedule, load, and start or stop live
 * protection) to a client that the SDK communicator supplies, and turns the domain types into
 * request contracts and the responses back into domain types. Most methods follow one pattern:
 * they open a trace operation, check their arguments, and call ExecuteWithGetNorvolorClient with a
 * lambda that receives the client and an identity. That lambda builds one request carrying that
 * identity and the account name, sends it, and converts the reply. Failures are wrapped in a
 * VALSAFENException whose message says the schedule could not be set or could not be got. The only
 * shared state is the communicator, which Dispose releases.
 */
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.SDK;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Contracts.Scheduling;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Common.Scheduler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using VALSAFEN.Integration.Scheduler2.Properties;

namespace DorbeVex.Client.Library.Core.TaskScheduler
{
    /// <summary>
    /// Scheduler engine whose overrides each make a remote call through the injected communicator
    /// instead of touching the local scheduler directly; three of the base members are not
    /// supported and always throw.
    /// </summary>
    public sealed class BackupSchedulerEngineWithSDK : BackupSchedulerEngine, IDisposable
    {
        /// <summary>
        /// The only instance state: every forwarding method goes through it, and Dispose releases
        /// it.
        /// </summary>
        private readonly INorvolorSdkCommunicator _sdk;

        public BackupSchedulerEngineWithSDK(INorvolorSdkCommunicator sdk)
        {
            // A null communicator is rejected here, so the methods below can call _sdk without
            // checking it.
            _sdk = Guard.AgainstNull(sdk, nameof(sdk));
        }

        /// <summary>
        /// Registers the update notifier for the given principal; the request carries only the
        /// identity from the communicator and the principal name.
        /// </summary>
        public override void ScheduleUpdateNotifier(string principalName)
        {
            // The trace operation is declared before the try so the catch block can still use it
            // to log the wrapped error; it is disposed when the method exits, after any throw.
            using var trc = this.Operation();

            try
            {
                // The guard sits inside the try block, so a null or empty principal name also
                // reaches the caller as the VALSAFENException below, not as the guard's own exception.
                // The same holds in every method that validates inside its try.
                Guard.AgainstNullOrEmpty(principalName, nameof(principalName));

                // The caller never passes an identity: the communicator hands both the client and
                // the identity to the lambda, and the lambda copies that identity into the
                // request.
                _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                client.ScheduleUpdateNotifier(new ScheduleUpdateNotifierRequest()
                {
                    Identity = identity,
                    PrincipalName = principalName
                }));
            }
            catch (Exception ex)
            {
                // The original exception is passed in as the inner exception, so the cause
                // survives while callers see a single exception type for every failed schedule
                // change.
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, ex));
            }
        }

        /// <summary>
        /// Removes the online backup schedule for one account; login must be non-empty or the call
        /// fails as a wrapped VALSAFENException.
        /// </summary>
        public override void UnscheduleOnlineBackup(string login)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                client.UnscheduleOnlineBackup(new UnscheduleOnlineBackupRequest()
                {
                    Identity = identity,
                    AccountName = login
                }));
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, ex));
            }
        }

        /// <summary>
        /// When exceptFolderIds is null, ExcludedTasksNames is sent as null; when it is given, it
        /// is copied to an array at request time, and an empty collection sends an empty array.
        /// </summary>
        public override void UnscheduleImageStreamBackup(string login, IReadOnlyCollection<string> exceptFolderIds = null)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                client.UnscheduleImageStreamBackup(new UnscheduleImageStreamBackupRequest()
                {
                    Identity = identity,
                    AccountName = login,
                    ExcludedTasksNames = exceptFolderIds?.ToArray()
                }));
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, ex));
            }
        }

        /// <summary>
        /// Same as the image-stream variant, but the exclusions are policy ids: a null collection
        /// sends ExcludedPoliciesIds as null, any other collection is copied to an array.
        /// </summary>
        public override void UnscheduleBackupPolicy(string login, IReadOnlyCollection<string> exceptPoliciesIds = null)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                client.UnscheduleBackupPolicy(new UnscheduleBackupPolicyRequest()
                {
                    Identity = identity,
                    AccountName = login,
                    ExcludedPoliciesIds = exceptPoliciesIds?.ToArray()
                }));
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, ex));
            }
        }

        /// <summary>
        /// The default FullAndIncremental asks the service to delete both kinds of schedule; a
        /// caller can pass a narrower BackupScheduleTypes value to remove only one.
        /// </summary>
        public override void UnscheduleBaremetalBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.FullAndIncremental)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                client.UnscheduleBaremetalBackup(new UnscheduleBaremetalBackupRequest()
                {
                    Identity = identity,
                    AccountName = login,
                    TypesOfTheSchedulesToDelete = backupScheduleTypes
                }));
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, ex));
            }
        }

        /// <summary>
        /// Mirrors UnscheduleBaremetalBackup for Exchange: the account name and the schedule types
        /// to delete are passed through unchanged.
        /// </summary>
        public override void UnscheduleExchangeBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.FullAndIncremental)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                client.UnscheduleExchangeBackup(new UnscheduleExchangeBackupRequest()
                {
                    Identity = identity,
                    AccountName = login,
                    TypesOfTheSchedulesToDelete = backupScheduleTypes
                }));
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, ex));
            }
        }

        /// <summary>
        /// Mirrors UnscheduleBaremetalBackup for MS SQL, with the same default of removing both the
        /// full and the incremental schedules.
        /// </summary>
        public override void UnscheduleMSSqlBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.FullAndIncremental)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                client.UnscheduleMSSqlBackup(new UnscheduleMSSqlBackupRequest()
                {
                    Identity = identity,
                    AccountName = login,
                    TypesOfTheSchedulesToDelete = backupScheduleTypes
                }));
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, ex));
            }
        }

        /// <summary>
        /// This method has no try/catch. Guard failures and service exceptions reach the caller as
        /// thrown, without the VALSAFENException wrapper the other schedule methods add.
        /// </summary>
        public override void RunLiveProtect(string login, string principalName, bool hideInControlPanel)
        {
            // Both strings are checked before any remote call, so an empty login or principal name
            // fails with the guard's own exception.
            using var trc = this.Operation();

            Guard.AgainstNullOrEmpty(login, nameof(login));
            Guard.AgainstNullOrEmpty(principalName, nameof(principalName));

            // hideInControlPanel travels as HideTask and the principal as PrincipalName; the call
            // returns no value.
            _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
            client.RunLiveProtect(new RunLiveProtectRequest()
            {
                Identity = identity,
                AccountName = login,
                HideTask = hideInControlPanel,
                PrincipalName = principalName
            }));
        }

        /// <summary>
        /// Makes no trace operation and runs no guard: login defaults to null and is sent as
        /// AccountName as it stands, and any exception from the call reaches the caller unwrapped.
        /// </summary>
        public override void StopLiveProtect(string login = null)
        {
            _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
            client.StopLiveProtect(new StopLiveProtectRequest()
            {
                Identity = identity,
                AccountName = login
            }));
        }

        /// <summary>
        /// Returns the Result flag from the service reply; runWithHighestPrivileges is not placed
        /// in the request.
        /// </summary>
        public override bool ScheduleOnlineBackup(string login, TaskTimeBase taskTime, ScheduledTaskIdentity scheduledTaskIdentity, bool runWithHighestPrivileges = true)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                // The explicit casts turn the domain schedule identity and task time into their
                // contract types inside the lambda, so a failing conversion is caught and wrapped
                // like a failed service call.
                return _sdk.ExecuteWithGetNorvolorClient<bool>((client, identity) =>
                client.ScheduleOnlineBackup(new ScheduleOnlineBackupRequest()
                {
                    Identity = identity,
                    AccountName = login,
                    BackupScheduleLogonInfo = (BackupScheduleLogonInfoContract)scheduledTaskIdentity,
                    TaskTime = (TaskTimeBaseContract)taskTime
                }).Result);
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, ex));
            }
        }

        /// <summary>
        /// Sends two task times, one for full and one for incremental backups, in a single request
        /// and returns the reply's Result flag.
        /// </summary>
        public override bool ScheduleExchangeBackup(string login, TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                return _sdk.ExecuteWithGetNorvolorClient<bool>((client, identity) =>
                client.ScheduleExchangeBackup(new ScheduleExchangeBackupRequest()
                {
                    Identity = identity,
                    AccountName = login,
                    BackupScheduleLogonInfo = (BackupScheduleLogonInfoContract)scheduledTaskIdentity,
                    FullTaskTime = (TaskTimeBaseContract)taskTimeFull,
                    IncrementalTaskTime = (TaskTimeBaseContract)taskTimeIncremental
                }).Result);
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, ex));
            }
        }

        /// <summary>
        /// Same shape as ScheduleExchangeBackup but sent as an MS SQL request; the full and
        /// incremental times map to FullTaskTime and IncrementalTaskTime.
        /// </summary>
        public override bool ScheduleMSSqlBackup(string login, TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                return _sdk.ExecuteWithGetNorvolorClient<bool>((client, identity) =>
                client.ScheduleMSSqlBackup(new ScheduleMSSqlBackupRequest()
                {
                    Identity = identity,
                    AccountName = login,
                    BackupScheduleLogonInfo = (BackupScheduleLogonInfoContract)scheduledTaskIdentity,
                    FullTaskTime = (TaskTimeBaseContract)taskTimeFull,
                    IncrementalTaskTime = (TaskTimeBaseContract)taskTimeIncremental
                }).Result);
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, ex));
            }
        }

        /// <summary>
        /// Both login and folderId must be non-empty; the folder id identifies which image-stream
        /// schedule the request sets.
        /// </summary>
        public override bool ScheduleImageStreamBackup(string login, TaskTimeBase taskTime, ScheduledTaskIdentity scheduledTaskIdentity, string folderId, WindowsIdentity taskIdentity = null)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));
                Guard.AgainstNullOrEmpty(folderId, nameof(folderId));

                return _sdk.ExecuteWithGetNorvolorClient<bool>((client, identity) =>
                client.ScheduleImageStreamBackup(new ScheduleImageStreamBackupRequest()
                {
                    Identity = identity,
                    AccountName = login,
                    BackupScheduleLogonInfo = (BackupScheduleLogonInfoContract)scheduledTaskIdentity,
                    TaskTime = (TaskTimeBaseContract)taskTime,
                    FolderId = folderId
                }).Result);
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, ex));
            }
        }

        /// <summary>
        /// taskTimes must not be null but may be empty, and backupPolicyName is not checked, so a
        /// null name is sent as it stands.
        /// </summary>
        public override bool ScheduleBackupPolicy(string login, IReadOnlyCollection<TaskTimeBase> taskTimes, ScheduledTaskIdentity scheduledTaskIdentity, string backupPolicyId, string backupPolicyName, WindowsIdentity taskIdentity)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));
                Guard.AgainstNull(taskTimes, nameof(taskTimes));
                Guard.AgainstNullOrEmpty(backupPolicyId, nameof(backupPolicyId));

                // ToArray runs the Select at once, so each TaskTimeBase is converted before the
                // request is sent and within the try; for example, three task times become a
                // three-element contract array.
                return _sdk.ExecuteWithGetNorvolorClient<bool>((client, identity) =>
                client.ScheduleBackupPolicy(new ScheduleBackupPolicyRequest()
                {
                    Identity = identity,
                    AccountName = login,
                    BackupScheduleLogonInfo = (BackupScheduleLogonInfoContract)scheduledTaskIdentity,
                    TaskTimes = taskTimes.Select(item => (TaskTimeBaseContract)item).ToArray(),
                    BackupPolicyId = backupPolicyId,
                    BackupPolicyName = backupPolicyName
                }).Result);
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, ex));
            }
        }

        /// <summary>
        /// The request sets the incremental time before the full time; as an object initializer
        /// this order only affects when each cast runs.
        /// </summary>
        public override bool ScheduleBaremetalBackup(string login, TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                return _sdk.ExecuteWithGetNorvolorClient<bool>((client, identity) =>
                client.ScheduleBaremetalBackup(new ScheduleBaremetalBackupRequest()
                {
                    Identity = identity,
                    AccountName = login,
                    BackupScheduleLogonInfo = (BackupScheduleLogonInfoContract)scheduledTaskIdentity,
                    IncrementalTaskTime = (TaskTimeBaseContract)taskTimeIncremental,
                    FullTaskTime = (TaskTimeBaseContract)taskTimeFull
                }).Result);
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotSetSchedule, ex));
            }
        }

        /// <summary>
        /// Loads one image-stream schedule, keyed by the account and the folder id, and casts the
        /// reply's Task to ScheduleTask.
        /// </summary>
        public override ScheduleTask LoadImageStreamTask(string login, string folderId)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));
                Guard.AgainstNullOrEmpty(folderId, nameof(folderId));

                // A failure here is wrapped with the could-not-get message rather than the
                // could-not-set one used by the schedule and unschedule methods.
                return _sdk.ExecuteWithGetNorvolorClient<ScheduleTask>((client, identity) =>
                (ScheduleTask)client.LoadImageStreamBackupSchedule(new ScheduleImageStreamBackupLoadRequest()
                {
                    Identity = identity,
                    AccountName = login,
                    FolderId = folderId
                }).Task);
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotGetSchedule, ex));
            }
        }

        /// <summary>
        /// Loads one backup-policy schedule by account and policy id; both must be non-empty.
        /// </summary>
        public override ScheduleTask LoadBackupPolicyTask(string login, string policyId)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));
                Guard.AgainstNullOrEmpty(policyId, nameof(policyId));

                return _sdk.ExecuteWithGetNorvolorClient<ScheduleTask>((client, identity) =>
                (ScheduleTask)client.LoadBackupPolicySchedule(new ScheduleBackupPolicyLoadRequest()
                {
                    Identity = identity,
                    AccountName = login,
                    PolicyId = policyId
                }).Task);
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotGetSchedule, ex));
            }
        }

        /// <summary>
        /// Needs no arguments: the request carries only the identity supplied by the communicator.
        /// </summary>
        public override IReadOnlyCollection<ScheduleTask> LoadAllScheduleTasks()
        {
            using var trc = this.Operation();

            try
            {
                // ToArray forces each cast while the lambda is still running; a lazy Select would
                // cast only later, when the caller enumerates it, and outside the try.
                return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                client.LoadAllSchedules(new SchedulesLoadRequest()
                {
                    Identity = identity
                }).Tasks.Select(item => (ScheduleTask)item).ToArray());
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotGetSchedule, ex));
            }
        }

        /// <summary>
        /// Returns both Exchange schedules as one pair object built from a single service call.
        /// </summary>
        public override ScheduleFullAndIncrementalTasks LoadExchangeTasks(string login)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                // The lambda has a body here because one reply feeds two conversions, Full and
                // Incremental, which both run inside the communicator call.
                return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                {
                    var response = client.LoadExchangeBackupSchedule(new ScheduleLoadRequest()
                    {
                        Identity = identity,
                        AccountName = login
                    });

                    return new ScheduleFullAndIncrementalTasks()
                    {
                        Full = (ScheduleTask)response.Full,
                        Incremental = (ScheduleTask)response.Incremental
                    };
                });
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotGetSchedule, ex));
            }
        }

        /// <summary>
        /// Same shape as LoadExchangeTasks, but sent as an MS SQL load request; the reply's Full
        /// and Incremental are cast the same way.
        /// </summary>
        public override ScheduleFullAndIncrementalTasks LoadMSSqlTasks(string login)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                {
                    var response = client.LoadMSSqlBackupSchedule(new ScheduleLoadRequest()
                    {
                        Identity = identity,
                        AccountName = login
                    });

                    return new ScheduleFullAndIncrementalTasks()
                    {
                        Full = (ScheduleTask)response.Full,
                        Incremental = (ScheduleTask)response.Incremental
                    };
                });
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotGetSchedule, ex));
            }
        }

        /// <summary>
        /// Returns the online backup schedule for one account, cast from the reply's Task.
        /// </summary>
        public override ScheduleTask LoadOnlineBackupTask(string login)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                return _sdk.ExecuteWithGetNorvolorClient<ScheduleTask>((client, identity) =>
                (ScheduleTask)client.LoadOnlineBackupSchedule(new ScheduleLoadRequest()
                {
                    Identity = identity,
                    AccountName = login
                }).Task);
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotGetSchedule, ex));
            }
        }

        /// <summary>
        /// Not supported in this engine: any call, whatever the login, throws NotSupportedException
        /// and no remote call is made.
        /// </summary>
        public override void RunOnlineBackupTask(string login)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Same shape as LoadExchangeTasks for bare-metal schedules, sharing the
        /// ScheduleLoadRequest type with the other load methods.
        /// </summary>
        public override ScheduleFullAndIncrementalTasks LoadBaremetalTasks(string login)
        {
            using var trc = this.Operation();

            try
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                return _sdk.ExecuteWithGetNorvolorClient((client, identity) =>
                {
                    var response = client.LoadBaremetalBackupSchedule(new ScheduleLoadRequest()
                    {
                        Identity = identity,
                        AccountName = login
                    });

                    return new ScheduleFullAndIncrementalTasks()
                    {
                        Full = (ScheduleTask)response.Full,
                        Incremental = (ScheduleTask)response.Incremental
                    };
                });
            }
            catch (Exception ex)
            {
                throw trc.ErrorEx(new VALSAFENException(Resources.BackupSchedulerEngineWithSDK_CannotGetSchedule, ex));
            }
        }

        /// <summary>
        /// Always throws NotSupportedException; no request exists here for this operation.
        /// </summary>
        public override void ScheduleObraLioServiceStart()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws NotSupportedException, so the live-protect schedule cannot be read through
        /// this engine even though it can be started and stopped.
        /// </summary>
        public override ScheduleTask LoadLiveProtectTask()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Disposes the communicator passed to the constructor, so this engine owns it and a caller
        /// should not dispose it separately.
        /// </summary>
        public void Dispose()
        {
            _sdk?.Dispose();
        }
    }
}
