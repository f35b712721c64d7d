/*
 * Exposes the SDK contract as one shared WCF service instance that accepts concurrent calls. Each
 * request is turned into calls on the auth provider, the job runner, the online-backup agent
 * monitor, repositories and the static backup scheduler. Most operations first resolve the
 * caller's account from the request identity through SdkAuthProvider, and that lookup runs before
 * the operation's own work. Queued jobs go through IJobRunner, while online backups are handed to
 * the monitor's agent on a background task. The instance also subscribes to the event aggregator
 * so it can relay server auth token expiry to the SDK callbacks registered for the matching
 * account.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.SDK.Jobs;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools.Server;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.SDK.Contracts;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.ScanNtfs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Contracts.DataContracts.Responses;
using VALSAFEN.SDK.Contracts.Faults;
using VALSAFEN.SDK.Contracts.Scheduling;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.SDK
{
    /// <summary>
    /// One instance serves every call, and ConcurrencyMode.Multiple lets those calls run on it in
    /// parallel, so anything the class reads or writes may be touched by several requests at once.
    /// Ordered delivery is required of the binding, and faults pass through ErrorHandler.
    /// </summary>
    [DeliveryRequirements(RequireOrderedDelivery = true)]
    [ErrorBehavior(typeof(ErrorHandler))]
    [ServiceBehavior(
        ConcurrencyMode = ConcurrencyMode.Multiple,
        InstanceContextMode = InstanceContextMode.Single,
        MaxItemsInObjectGraph = 656360, AddressFilterMode = AddressFilterMode.Any)]
    public sealed class SdkServer : Logged, INorvolorSdk, IDisposable, Caliburn.Micro.IHandle<WaitingForRenewServerAuthTokenEvent>
    {
        /// <summary>
        /// Queues, lists and cancels SDK jobs; a non-null CurrentJob also counts as busy in
        /// IsAgentBusy.
        /// </summary>
        private readonly IJobRunner _jobRunner;
        /// <summary>
        /// Evaluated on every access rather than stored, so each call uses whatever provider the
        /// callback manager holds at that moment.
        /// </summary>
        private SdkAuthProvider SdkAuthProvider => _crossHostContext.SdkCallbackManager.SdkAuthProvider;
        /// <summary>
        /// Gives access to the online-backup agent that runs, cancels, pauses and resumes online
        /// backups; built from the same cross-host context.
        /// </summary>
        private readonly ObraLioServiceMonitor _monitor;
        private readonly ICrossHostContext _crossHostContext;

        /// <summary>
        /// Both dependencies are null-checked through Guard. The monitor is built from the context
        /// before the job runner is checked. Subscribing registers this instance with the event
        /// aggregator so Handle receives token-renewal events.
        /// </summary>
        public SdkServer(IJobRunner jobRunner, ICrossHostContext crossHostContext)
        {
            _crossHostContext = Guard.AgainstNull(crossHostContext, nameof(crossHostContext));
            _monitor = new ObraLioServiceMonitor(_crossHostContext);
            _jobRunner = Guard.AgainstNull(jobRunner, nameof(jobRunner));
            Context.I.LogManager.EventAggregator.Subscribe(this);
        }


        #region INorvolorSdk Members

        /// <summary>
        /// Sign-in takes raw credentials and has no identity yet, so it is the one entry point that
        /// does no account lookup.
        /// </summary>
        public SignInResponse SignIn(SignInRequest request)
        {
            return SdkAuthProvider.SignIn(request.Credentials);
        }

        /// <summary>
        /// The callback tied to this identity is dropped before the session ends, so later
        /// SendCallbacks calls no longer reach this client.
        /// </summary>
        public SignOutResponse SignOut(SignOutRequest request)
        {
            _crossHostContext.SdkCallbackManager.RemoveCurrentCallback(request.Identity);
            SdkAuthProvider.SignOut(request.Identity);
            return new SignOutResponse();
        }

        /// <summary>
        /// Passed straight to the auth provider, which reads the account for the request identity.
        /// </summary>
        public GetAccountInfoResponse GetAccountInfo(GetAccountInfoRequest request)
        {
            return SdkAuthProvider.GetAccountInfo(request);
        }

        public GetUserSettingsResponse GetUserSettings(GetUserSettingsRequest request)
        {
            return SdkAuthProvider.GetUserSettings(request);
        }

        /// <summary>
        /// GetCallbackChannel only works inside a service operation on a duplex channel, so this
        /// must be called by a client connected that way. The holder stores the channel with the
        /// account login and SDK token. Handle later targets callbacks by that login.
        /// </summary>
        public SubscribeCallbackResponse SubscribeCallback(SubscribeCallbackRequest request)
        {
            var callback = OperationContext.Current.GetCallbackChannel<INorvolorSdkCallback>();
            _crossHostContext.SdkCallbackManager.AddCallback(new CallbackHolder
                {
                    Callback = callback,
                    Login = SdkAuthProvider.GetAccount(request.Identity).Login,
                    Token = request.Identity.SdkToken
                }
            );

            return new SubscribeCallbackResponse();
        }

        /// <summary>
        /// Removes the callback for this identity without resolving the account or ending the
        /// session.
        /// </summary>
        public UnsubscribeCallbackResponse UnsubscribeCallback(UnsubscribeCallbackRequest request)
        {
            _crossHostContext.SdkCallbackManager.RemoveCurrentCallback(request.Identity);
            return new UnsubscribeCallbackResponse();
        }

        #region Jobs

        /// <summary>
        /// QueueJob returns a general session contract. The cast assumes the runner hands back the
        /// matching subtype for each request type; any other type raises InvalidCastException. The
        /// same holds for the refresh-recovery-info and NTFS scan jobs.
        /// </summary>
        public VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery.RecoveryJobSessionContract RunRecoveryJob(RunRecoveryJobRequest request) => (VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery.RecoveryJobSessionContract)_jobRunner.QueueJob(request);

        public RefreshRecoveryInfoJobSessionContract RunRefreshRecoveryInfoJob(RunRefreshRecoveryInfoJobRequest request) => (RefreshRecoveryInfoJobSessionContract)_jobRunner.QueueJob(request);

        /// <summary>
        /// Cancels by job id alone; no account lookup happens here.
        /// </summary>
        public CancelJobResponse CancelJob(CancelJobRequest request)
        {
            _jobRunner.CancelJob(request.JobId);
            return new CancelJobResponse();
        }

        public GetJobSessionResponse GetJobSession(GetJobSessionRequest request) => new GetJobSessionResponse();

        /// <summary>
        /// Lists only the jobs the runner associates with the caller's resolved account.
        /// </summary>
        public GetJobSessionsResponse GetJobSessions(GetJobSessionsRequest request) => new GetJobSessionsResponse
        {
            JobSessions = _jobRunner.GetJobs(SdkAuthProvider.GetAccount(request.Identity))
        };

        #endregion

        #region Recovery

        /// <summary>
        /// A new reader is created per call. It is given the account, the path, the filter and the
        /// LoadVersions flag unchanged.
        /// </summary>
        public GetRecoveryItemsResponse GetRecoveryItems(GetRecoveryItemsRequest request) => new GetRecoveryItemsResponse
        {
            Items = new RecoveryItemsReader().GetRecoveryItems(SdkAuthProvider.GetAccount(request.Identity), request.Path, request.Filter, request.LoadVersions)
        };

        #endregion

        #region SetGetLogLevel

        public SetLogLevelResponse SetLogLevel(SetLogLevelRequest request) => new SetLogLevelResponse();

        public GetLogLevelResponse GetLogLevel(GetLogLevelRequest request) => new GetLogLevelResponse();

        #endregion

        #region OnlineBackup

        /// <summary>
        /// Replaces the online-backup configuration. The existing file and folder backupset is
        /// removed first. If that removal reports a warning, the method returns at once with that
        /// warning, and no shares or protect items are saved.
        /// </summary>
        public SetOnlineBackupSettingsResponse SetOnlineBackupSettings(SetOnlineBackupSettingsRequest request)
        {
            var response = new SetOnlineBackupSettingsResponse();
            var account = GetAccount(request);

            var response1 = RemoveOnlineBackupSettings(new RemoveOnlineBackupSettingsRequest { Identity = request.Identity });
            response.IsWarning = response1.IsWarning;
            response.WarningDetails = response1.WarningDetails;

            if (response.IsWarning)
            {
                return response;
            }

            var networkConnectionRepository = new NetworkConnectionRepository();
            // NetShares is optional; when null, no connections are written. Each share is saved
            // under the account login with the OnlineBackupNetConnection type, which is the type
            // GetOnlineBackupSettings reads back.
            if (request.Settings.NetShares != null)
            {
                foreach (var netShareContract in request.Settings.NetShares)
                {
                    networkConnectionRepository.Save(
                        new NetworkConnection(netShareContract.RemoteName, new System.Net.NetworkCredential(netShareContract.Credentials.Login, netShareContract.Credentials.Password), string.Empty),
                        account.Login,
                        NetworkConnectionType.OnlineBackupNetConnection);
                }
            }

            // Directory paths are grouped case-insensitively, and each group's key is the first
            // spelling seen. For example, C:\Data followed by c:\data yields the single entry
            // C:\Data. The keys are then sorted and added one by one.
            var pm = Global.ProtectManagerFactory.Create();
            request.Settings.ProtectFileset.IncludedDirs
                   .GroupBy(item => item.DirectoryPath, StringComparer.InvariantCultureIgnoreCase)
                   .Select(item => item.Key)
                   .OrderBy(item => item)
                   .ForEach(item => pm.AddProtectDir(item, false));

            // Files are deduplicated and sorted the same way as directories before being added.
            request.Settings.ProtectFileset.IncludedFiles
                   .GroupBy(item => item.FilePath, StringComparer.InvariantCultureIgnoreCase)
                   .Select(item => item.Key)
                   .OrderBy(item => item)
                   .ForEach(item => pm.AddProtectFile(item, false));

            // Excludes are deduplicated but not sorted. They are applied after every include has
            // been added, so each removal runs against the full included set.
            request.Settings.ProtectFileset.Excludes
                   .GroupBy(item => item.ExcludePath, StringComparer.InvariantCultureIgnoreCase)
                   .Select(item => item.Key)
                   .ForEach(item => pm.RemoveProtectItem(item));

            // Persists the built protect manager under the account login; GetOnlineBackupSettings
            // loads it back with the same key.
            OnlineBackupRepository.Save(account.Login, pm, false);

            return response;
        }

        /// <summary>
        /// Rebuilds the contract from stored data. Protect items are loaded into a fresh protect
        /// manager and mapped to arrays. Saved network connections are mapped back to shares,
        /// including their stored login and password.
        /// </summary>
        public GetOnlineBackupSettingsResponse GetOnlineBackupSettings(GetOnlineBackupSettingsRequest request)
        {
            var account = GetAccount(request);
            var protectManager = Global.ProtectManagerFactory.Create();
            OnlineBackupRepository.Load(account.Login, protectManager);

            var backupSettingsContract = new OnlineBackupSettingsContract
            {
                ProtectFileset = new FilesetContract
                {
                    IncludedDirs = protectManager.IncludedDirs.Select(item => new FilesetDirContract { DirectoryPath = item }).ToArray(),
                    IncludedFiles = protectManager.IncludedFiles.Select(item => new FilesetFileContract { FilePath = item }).ToArray(),
                    Excludes = protectManager.Exclusions.Select(item => new FilesetExcludeItemContract { ExcludePath = item }).ToArray()
                }
            };

            var networkConnectionRepository = new NetworkConnectionRepository();
            var networkConnections = networkConnectionRepository.Load(account.Login, NetworkConnectionType.OnlineBackupNetConnection);
            backupSettingsContract.NetShares = networkConnections.Select(networkConnection => new NetShareContract
            {
                Credentials = new CredentialsContract { Login = networkConnection.Login, Password = networkConnection.Password },
                RemoteName = networkConnection.RemoteName
            }).ToArray();

            return new GetOnlineBackupSettingsResponse
            {
                Settings = backupSettingsContract
            };
        }


        /// <summary>
        /// Each run gets a new session id. That id is returned as JobId so the client can match
        /// later events to this run. StartTime is local time, and the end time and policy flag come
        /// from the request.
        /// </summary>
        public OnlineBackupJobSessionContract RunOnlineBackupJob(RunOnlineBackupJobRequest request)
        {
            var account = SdkAuthProvider.GetAccount(request.Identity);
            var obraLioRequest = new Request
            {
                BackupSessionId = Guid.NewGuid(),
                Credo = account.Credentials,
                EndTime = request.EndTime,
                IgnorePolicy = request.IgnorePolicy,
                StartTime = DateTime.Now,
                Type = BackupType.ManualOnline,
                WindowsUser = request.WindowsUser,
                CallingProcessName = request.CallingProcessName
            };
            // Shares are enumerated while impersonating the requested Windows user and calling
            // process. Only entries with a non-empty UNC remote name are kept; for example, an
            // entry mapped to a local path is dropped. If enumeration throws, the context is
            // logged out and the request continues without NetShares.
            using (var ctx = WindowsUserContext.GetMultipleImpersonationContext(request.WindowsUser, request.CallingProcessName))
            {
                try
                {
                    var _netShares = new List<NetShare>(
                        Global.FileSystemProviderFactory.Create().GetSharesForAccount(account.Login, true)
                    );
                    _netShares.RemoveAll(ns => string.IsNullOrEmpty(ns.RemoteName));
                    _netShares.RemoveAll(ns => !PathUtils.IsUnc(ns.RemoteName));
                    obraLioRequest.NetShares = _netShares.ToArray();
                }
                catch (Exception)
                {
                    ctx.Logout();
                }
            }

            // The agent call runs on a long-running task and is not awaited. The method therefore
            // returns as soon as the request is built, and the returned contract carries only the
            // account and session id, not the outcome.
            Task.Factory.StartNew(() => _monitor.Agent.NewBackupRequest(obraLioRequest), TaskCreationOptions.LongRunning);
            return new OnlineBackupJobSessionContract { AccountLogin = account.Login, JobId = obraLioRequest.BackupSessionId.ToString() };
        }

        /// <summary>
        /// Cancel, pause and resume act on the agent directly, without naming a session; the
        /// account lookup comes first.
        /// </summary>
        public CancelOnlineBackupResponse CancelOnlineBackup(CancelOnlineBackupRequest request)
        {
            GetAccount(request);
            _monitor.Agent.CancelBackup();
            return new CancelOnlineBackupResponse();
        }

        public PauseOnlineBackupResponse PauseOnlineBackup(PauseOnlineBackupRequest request)
        {
            GetAccount(request);
            _monitor.Agent.PauseBackup();
            return new PauseOnlineBackupResponse();
        }

        public ResumeOnlineBackupResponse ResumeOnlineBackup(ResumeOnlineBackupRequest request)
        {
            GetAccount(request);
            _monitor.Agent.ResumeBackup();
            return new ResumeOnlineBackupResponse();
        }

        #region Server circumstances

        /// <summary>
        /// The token update goes to the auth provider without an account lookup in this class.
        /// </summary>
        public void UpdateServerAuthToken(UpdateServerAuthTokenRequest request)
        {
            SdkAuthProvider.UpdateServerAuthToken(request);
        }

        /// <summary>
        /// Checks the local machine for Exchange after the caller's account is resolved; the SQL
        /// check below works the same way.
        /// </summary>
        public BooleanResponse IsMSExchangePresent(IsMSExchangePresentRequest request)
        {
            GetAccount(request);
            return new BooleanResponse { Result = ServerTools.IsMSExchangePresent() };
        }

        public BooleanResponse IsMSSqlPresent(IsMSSqlPresentRequest request)
        {
            GetAccount(request);
            return new BooleanResponse { Result = ServerTools.IsMSSqlPresent() };
        }

        #endregion

        #region Misc Settings

        /// <summary>
        /// The new settings are saved first. The shared instance is then reloaded, and its proxy is
        /// applied, so the values actually applied are the persisted ones. User and password are
        /// stored as secure strings.
        /// </summary>
        public void SetInternetSettings(SetInternetSettingsRequest request)
        {
            GetAccount(request);
            if (IsAgentBusy)
                FaultTools.ServiceIsBusy();

            var internetSettings = new InternetSettings
            {
                Address = request.InternetSettings.Address,
                SecurePassword = request.InternetSettings.Password.ToSecureString(),
                Port = request.InternetSettings.Port,
                ProxyEnable = request.InternetSettings.ProxyEnable,
                SecureUser = request.InternetSettings.User.ToSecureString(),
            };
            internetSettings.Save();

            InternetSettings.Reload();

            // If no instance exists after the reload, the null-conditional call skips applying a
            // proxy.
            InternetSettings.Instance?.ApplyProxy();
        }

        /// <summary>
        /// No account lookup happens here. Three flags are written to the settings singleton, then
        /// saved and reloaded.
        /// </summary>
        public void SetSdkSettings(SetSdkSettingsRequest request)
        {
            SdkSettings.I.ForceIsBackupAllowedRequest = request.SdkSettings.ForceIsBackupAllowedRequest;
            SdkSettings.I.ForceIsFileInfectedRequest = request.SdkSettings.ForceIsFileInfectedRequest;
            SdkSettings.I.ForceUseExternalLibraryCommunicator = request.SdkSettings.ForceUseExternalLibraryCommunicator;
            SdkSettings.I.Save();
            SdkSettings.Reload();
        }

        /// <summary>
        /// Busy means the online-backup agent is not idle, or the job runner has a current job.
        /// </summary>
        bool IsAgentBusy => !_monitor.Agent.IsIdle() || _jobRunner.CurrentJob != null;

        #endregion

        #region Get Settings

        /// <summary>
        /// The account is looked up only when sensitive data is requested. With HideSensitiveData
        /// set, the proxy user and password come back as six asterisks and the remaining fields are
        /// returned as stored. The port is narrowed to ushort; in an unchecked context a value
        /// above 65535 wraps, so 65536 becomes 0.
        /// </summary>
        public GetApplicationSettingsResponse GetApplicationSettings(GetApplicationSettingsRequest request)
        {
            if (!request.HideSensitiveData)
                GetAccount(request);

            var response = new GetApplicationSettingsResponse();

            var internetSettings = InternetSettings.Instance;
            response.InternetSettings = new InternetSettingsContract
            {
                ProxyEnable = internetSettings.ProxyEnable,
                Address = internetSettings.Address,
                Password = request.HideSensitiveData ? new string('*', 6) : internetSettings.SecurePassword.ToInsecureString(),
                Port = (ushort)internetSettings.Port,
                User = request.HideSensitiveData ? new string('*', 6) : internetSettings.SecureUser.ToInsecureString()
            };

            response.SdkSettings = new SdkSettingsContract
            {
                ForceIsFileInfectedRequest = SdkSettings.I.ForceIsFileInfectedRequest,
                ForceIsBackupAllowedRequest = SdkSettings.I.ForceIsBackupAllowedRequest
            };

            return response;
        }

        #endregion

        #region GetNextRunTime

        /// <summary>
        /// Asks the scheduler for the next manual online backup run, passing an empty backup id.
        /// </summary>
        public GetNextRunTimeResponse GetNextRunTime(GetNextRunTimeRequest request)
        {
            GetAccount(request);
            var nextRunTime = BackupScheduler.GetNextRunTime(BackupType.ManualOnline, backupId: "");
            return new GetNextRunTimeResponse { OnlineBackupNextRunTime = nextRunTime };
        }

        #endregion

        #region NTFS jobs

        /// <summary>
        /// Resolves the account, then queues the scan and casts the returned session to the NTFS
        /// scan contract.
        /// </summary>
        public ScanNtfsVolumeJobSessionContract ScanNtfsVolume(ScanNtfsVolumeJobRequest request)
        {
            GetAccount(request);
            return (ScanNtfsVolumeJobSessionContract)_jobRunner.QueueJob(request);
        }

        #endregion

        /// <summary>
        /// Serializes the value with DataContractSerializer into a buffer and reads it back. Any
        /// type that cannot make the round trip throws, and the caller receives a new deserialized
        /// copy, not the object it passed in.
        /// </summary>
        public static T CheckCanSerialize<T>(T returnValue)
        {
            var dcs = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
            byte[] bs;

            using (var ms = new MemoryStream())
            {
                dcs.WriteObject(ms, returnValue);
                bs = ms.ToArray();
            }
            
            using (var ms = new MemoryStream(bs))
            {
                return (T)dcs.ReadObject(ms);
            }
        }

        /// <summary>
        /// Sweeps the account's file and folder backupset and reports its warning flag and details.
        /// SetOnlineBackupSettings stops before saving anything when this flag is set.
        /// </summary>
        public RemoveOnlineBackupSettingsResponse RemoveOnlineBackupSettings(RemoveOnlineBackupSettingsRequest request)
        {
            var account = SdkAuthProvider.GetAccount(request.Identity);

            bool isWarning;
            string warningDetails;

            BackupsetSweeper.RemoveFileFolderBackupset(account, out isWarning, out warningDetails);

            return new RemoveOnlineBackupSettingsResponse() { IsWarning = isWarning, WarningDetails = warningDetails };
        }

        #endregion

        /// <summary>
        /// Shared account resolution. Operations that ignore its result still perform the identity
        /// lookup before acting.
        /// </summary>
        private Account GetAccount(AuthorizedRequest request)
        {
            return SdkAuthProvider.GetAccount(request.Identity);
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Raised through the aggregator subscription made in the constructor. It sends
        /// ServerAuthTokenExpired only to callbacks registered under the event's account login.
        /// </summary>
        public void Handle(WaitingForRenewServerAuthTokenEvent message)
        {
            _crossHostContext.SdkCallbackManager.SendCallbacks(callback => callback.ServerAuthTokenExpired(new ServerAuthTokenExpiredContract { AccountLogin = message.AccountLogin }), message.AccountLogin);
        }
        #endregion

        #region Schedule

        /// <summary>
        /// A null TaskTime unschedules the account's online backup and reports true. Otherwise the
        /// contracts are converted to scheduler types, and the highest-privileges setting decides
        /// how the upload agent task is registered. AccountName comes from the request, not from
        /// the resolved account.
        /// </summary>
        public ScheduleResponse ScheduleOnlineBackup(ScheduleOnlineBackupRequest request)
        {
            GetAccount(request);
            bool result = true;
            if (request.TaskTime == null)
            {
                BackupScheduler.UnscheduleOnlineBackup(request.AccountName);
            } else
            {
                var taskTime = (TaskTimeBase)request.TaskTime;
                var identity = (ScheduledTaskIdentity)request.BackupScheduleLogonInfo;
                result = BackupScheduler.ScheduleOnlineBackup(request.AccountName, taskTime,identity, ApplicationSettings.RunUploadAgentWithHighestPrivileges);
            }

            return new ScheduleResponse
            {
                Result = result
            };
        }

        /// <summary>
        /// Exchange takes separate full and incremental times and has no null branch; the
        /// scheduler's boolean result is returned as is.
        /// </summary>
        public ScheduleResponse ScheduleExchangeBackup(ScheduleExchangeBackupRequest request)
        {
            GetAccount(request);
            var identity = (ScheduledTaskIdentity)request.BackupScheduleLogonInfo;
            bool result = BackupScheduler.ScheduleExchangeBackup(request.AccountName, (TaskTimeBase)request.FullTaskTime, (TaskTimeBase)request.IncrementalTaskTime, identity);

            return new ScheduleResponse
            {
                Result = result
            };
        }

        /// <summary>
        /// The same pattern as Exchange, for MS SQL backups: separate full and incremental times,
        /// passed to the scheduler.
        /// </summary>
        public ScheduleResponse ScheduleMSSqlBackup(ScheduleMSSqlBackupRequest request)
        {
            GetAccount(request);
            var identity = (ScheduledTaskIdentity)request.BackupScheduleLogonInfo;
            bool result = BackupScheduler.ScheduleMsSqlBackup(request.AccountName, (TaskTimeBase)request.FullTaskTime, (TaskTimeBase)request.IncrementalTaskTime, identity);

            return new ScheduleResponse
            {
                Result = result
            };
        }

        /// <summary>
        /// A null TaskTime unschedules image-stream tasks with a null exclusion list; otherwise the
        /// task is scheduled for the given FolderId.
        /// </summary>
        public ScheduleResponse ScheduleImageStreamBackup(ScheduleImageStreamBackupRequest request)
        {
            GetAccount(request);
            bool result = true;
            if (request.TaskTime == null)
            {
                BackupScheduler.UnscheduleImageStreamBackup(request.AccountName, null);
            } else
            {
                var taskTime = (TaskTimeBase)request.TaskTime;
                var identity = (ScheduledTaskIdentity)request.BackupScheduleLogonInfo;
                result = BackupScheduler.ScheduleImageStreamBackup(request.AccountName, taskTime , identity, request.FolderId, null);
            }

            return new ScheduleResponse
            {
                Result = result
            };
        }

        /// <summary>
        /// AnySafe treats a null or empty TaskTimes list as a request to unschedule the policy.
        /// Otherwise each time is converted and scheduled under the policy id and name.
        /// </summary>
        public ScheduleResponse ScheduleBackupPolicy(ScheduleBackupPolicyRequest request)
        {
            GetAccount(request);
            bool result = true;
            if (!request.TaskTimes.AnySafe())
            {
                BackupScheduler.UnscheduleBackupPolicy(request.AccountName, null);
            }
            else
            {
                var taskTime = request.TaskTimes.Select(item => (TaskTimeBase)item).ToArray();
                var identity = (ScheduledTaskIdentity)request.BackupScheduleLogonInfo;
                result = BackupScheduler.ScheduleBackupPolicy(request.AccountName, taskTime, identity, request.BackupPolicyId, request.BackupPolicyName, null);
            }

            return new ScheduleResponse
            {
                Result = result
            };
        }

        /// <summary>
        /// Bare-metal scheduling follows the Exchange pattern, with separate full and incremental
        /// times.
        /// </summary>
        public ScheduleResponse ScheduleBaremetalBackup(ScheduleBaremetalBackupRequest request)
        {
            GetAccount(request);
            var identity = (ScheduledTaskIdentity)request.BackupScheduleLogonInfo;
            var result = BackupScheduler.ScheduleBaremetalBackup(request.AccountName, (TaskTimeBase)request.FullTaskTime, (TaskTimeBase)request.IncrementalTaskTime, identity);

            return new ScheduleResponse
            {
                Result = result
            };
        }

        /// <summary>
        /// Each unschedule call resolves the account and passes the request's account name, plus
        /// any exclusion or type filter, to the scheduler.
        /// </summary>
        public void UnscheduleOnlineBackup(UnscheduleOnlineBackupRequest request)
        {
            GetAccount(request);
            BackupScheduler.UnscheduleOnlineBackup(request.AccountName);
        }

        /// <summary>
        /// Image-stream task names listed in ExcludedTasksNames are passed along to the scheduler.
        /// </summary>
        public void UnscheduleImageStreamBackup(UnscheduleImageStreamBackupRequest request)
        {
            GetAccount(request);
            BackupScheduler.UnscheduleImageStreamBackup(request.AccountName, request.ExcludedTasksNames);
        }

        /// <summary>
        /// Policy ids in ExcludedPoliciesIds are passed along to the scheduler.
        /// </summary>
        public void UnscheduleBackupPolicy(UnscheduleBackupPolicyRequest request)
        {
            GetAccount(request);
            BackupScheduler.UnscheduleBackupPolicy(request.AccountName, request.ExcludedPoliciesIds);
        }

        /// <summary>
        /// Only the schedule types listed in the request are handed to the scheduler for removal.
        /// </summary>
        public void UnscheduleExchangeBackup(UnscheduleExchangeBackupRequest request)
        {
            GetAccount(request);
            BackupScheduler.UnscheduleExchangeBackup(request.AccountName, request.TypesOfTheSchedulesToDelete);
        }

        public void UnscheduleMSSqlBackup(UnscheduleMSSqlBackupRequest request)
        {
            GetAccount(request);
            BackupScheduler.UnscheduleMSSqlBackup(request.AccountName, request.TypesOfTheSchedulesToDelete);
        }

        public void UnscheduleBaremetalBackup(UnscheduleBaremetalBackupRequest request)
        {
            GetAccount(request);
            BackupScheduler.UnscheduleBaremetalBackup(request.AccountName, request.TypesOfTheSchedulesToDelete);
        }

        /// <summary>
        /// Starts live protection for the given principal; HideTask is passed through unchanged.
        /// </summary>
        public void RunLiveProtect(RunLiveProtectRequest request)
        {
            GetAccount(request);
            BackupScheduler.RunLiveProtect(request.AccountName, request.PrincipalName, request.HideTask);
        }

        /// <summary>
        /// Stops live protection for the request's account name after the account lookup.
        /// </summary>
        public void StopLiveProtect(StopLiveProtectRequest request)
        {
            GetAccount(request);

            BackupScheduler.StopLiveProtect(request.AccountName);
        }

        /// <summary>
        /// SkipIfExists is passed through to the scheduler when the update-notifier task is created
        /// for the principal.
        /// </summary>
        public void ScheduleUpdateNotifier(ScheduleUpdateNotifierRequest request)
        {
            GetAccount(request);
            BackupScheduler.CreateTaskForUpdateNotifier(request.PrincipalName, request.SkipIfExists);
        }

        /// <summary>
        /// The scheduler task is converted to a contract through an explicit cast; a null task
        /// depends on that conversion's handling.
        /// </summary>
        public ScheduleLoadResponse LoadOnlineBackupSchedule(ScheduleLoadRequest request)
        {
            GetAccount(request);
            var task = BackupScheduler.LoadOnlineBackupTask(request.AccountName);
            return new ScheduleLoadResponse
            {
                Task = (ScheduleTaskContract)task
            };
        }

        /// <summary>
        /// Loads the image-stream task for the given account and folder id.
        /// </summary>
        public ScheduleLoadResponse LoadImageStreamBackupSchedule(ScheduleImageStreamBackupLoadRequest request)
        {
            GetAccount(request);
            var task = BackupScheduler.LoadImageStreamTask(request.AccountName, request.FolderId);
            return new ScheduleLoadResponse
            {
                Task = (ScheduleTaskContract)task
            };
        }

        /// <summary>
        /// Loads the task for one backup policy id under the account name.
        /// </summary>
        public ScheduleLoadResponse LoadBackupPolicySchedule(ScheduleBackupPolicyLoadRequest request)
        {
            GetAccount(request);
            var task = BackupScheduler.LoadBackupPolicyTask(request.AccountName, request.PolicyId);
            return new ScheduleLoadResponse
            {
                Task = (ScheduleTaskContract)task
            };
        }

        /// <summary>
        /// Loads every schedule task the scheduler knows about, with no account filter, and
        /// converts each one.
        /// </summary>
        public SchedulesLoadResponse LoadAllSchedules(SchedulesLoadRequest request)
        {
            GetAccount(request);
            var tasks =  BackupScheduler.LoadAllScheduleTasks();
            return new SchedulesLoadResponse()
            {
                Tasks = tasks.Select(item => (ScheduleTaskContract)item).ToArray()
            };
        }

        /// <summary>
        /// Returns the full and incremental tasks as a pair, each converted separately.
        /// </summary>
        public ScheduleFullAndIncrementalLoadResponse LoadExchangeBackupSchedule(ScheduleLoadRequest request)
        {
            GetAccount(request);
            var tasks = BackupScheduler.LoadExchangeTasks(request.AccountName);
            return new ScheduleFullAndIncrementalLoadResponse
            {
                Full = (ScheduleTaskContract)tasks.Full,
                Incremental = (ScheduleTaskContract)tasks.Incremental
            };
        }

        /// <summary>
        /// Loads the MS SQL full and incremental tasks for the account name.
        /// </summary>
        public ScheduleFullAndIncrementalLoadResponse LoadMSSqlBackupSchedule(ScheduleLoadRequest request)
        {
            GetAccount(request);
            var tasks = BackupScheduler.LoadMSSqlTasks(request.AccountName);
            return new ScheduleFullAndIncrementalLoadResponse
            {
                Full = (ScheduleTaskContract)tasks.Full,
                Incremental = (ScheduleTaskContract)tasks.Incremental
            };
        }

        /// <summary>
        /// Loads the bare-metal full and incremental tasks for the account name.
        /// </summary>
        public ScheduleFullAndIncrementalLoadResponse LoadBaremetalBackupSchedule(ScheduleLoadRequest request)
        {
            GetAccount(request);
            var tasks = BackupScheduler.LoadBaremetalTasks(request.AccountName);
            return new ScheduleFullAndIncrementalLoadResponse
            {
                Full = (ScheduleTaskContract)tasks.Full,
                Incremental = (ScheduleTaskContract)tasks.Incremental
            };
        }

        #endregion
    }
}
