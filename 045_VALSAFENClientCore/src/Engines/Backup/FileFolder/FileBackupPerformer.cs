/*
 * Runs one file and folder backup session from start to finish. It prepares the session (summary
 * event, encryption key, pending re-uploads, ransomware settings), applies policies and loads the
 * units for the session's backup option. Local units and UNC units then go through the same
 * backupAction, where enumerated files are gathered into BackupBatch objects that ProcessBatch
 * checks against cloud metadata, scans for ransomware, copies to local backup and uploads once a
 * batch is big enough. Reparse points, files locked while fingerprinting, files locked for local
 * backup and files the cloud reports as locked are each handled afterwards through VSS snapshots.
 * A shared cancellation object combines the user's cancel flag with an end-time timer, and the
 * loops check it between batches. Impersonation is logged on around filesystem work and logged out
 * in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Operations;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.BackupPerforming;
using VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter;
using VALSAFEN.Client.Core.Engines.Backup.Caching;
using VALSAFEN.Client.Core.Engines.Backup.Enumerators;
using VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy;
using VALSAFEN.Client.Core.Engines.Backup.FileSet;
using VALSAFEN.Client.Core.Engines.Backup.ImagestreamPolicy;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl;
using VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers;
using VALSAFEN.Client.Core.Engines.Backup.Ransomware;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.ExternalLibrary;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
using VALSAFEN.Contracts.Pelnotia.ImageStream;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.Client.Library.Core.Backup;
using ReparsePointEnumerator = DorbeVex.Client.Library.Core.Enumerators.ReparsePointEnumerator;
using VALSAFEN.SharedEverywhere;
using ReuploadFileInfo=VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.ReuploadFileInfo;

namespace VALSAFEN.Client.Core.Engines.Backup.FileFolder
{
    /// <summary>
    /// One instance serves one IBackupSession. Some fields are shared across the run: the
    /// locked-unit list, the ransomware detector, the end-time flag and the statistics flag.
    /// RunBackup is the only public entry point.
    /// </summary>
    public class FileBackupPerformer : Logged<FileBackupPerformer>, IBackupPerformer
    {
        public IBackupSession Session { get; }

        /// <summary>
        /// These repositories are created directly here, unlike the policy repository, which comes
        /// in through the constructor and is read only for IsBackupPolicy sessions.
        /// </summary>
        private readonly IBackupsetRepository _backupsetRepository = new BackupsetRepository();
        private readonly IImageStreamRepository _imageStreamRepository = new ImageStreamRepository();
        private readonly IBackupPolicyRepository _backupPolicyRepository;
        private bool _endTimeReached;
        /// <summary>
        /// Fires once when the session end time arrives. It is disposed and nulled in
        /// RunBackupImpl's finally block.
        /// </summary>
        private Timer _endTimeTimer;
        private readonly FileBackupCancellation _cancellation;
        /// <summary>
        /// Filled by ProtectLocal with units the local backup uploader reported as locked.
        /// RunBackupImpl then retries them through VSS and replaces the list with a new one, and
        /// PrepareForBackup resets it at the start.
        /// </summary>
        private List<DataUnit> _lockedUnitsForSynchronizationOfLocalBackup = new List<DataUnit>();
        /// <summary>
        /// Used only for ImageStream sessions, to pick out MidaBex temporary files among
        /// cloud-locked units so they get their own failure message.
        /// </summary>
        private readonly MidaBexFileFilter _midaBexTmpFilter = new MidaBexFileFilter();

        /// <summary>
        /// Size limits handed to the enumerators' NextFiles calls. The reparse-point pass uses the
        /// first and the normal backupset pass uses the second; both are 1 GB.
        /// </summary>
        private readonly long _reparsePointLargeFileThreshold = 1.GB();
        private readonly long _largeFileThreshold = 1.GB();

        private IRansomwareDetector _ransomwareDetector;
        /// <summary>
        /// Set after the final summary event is raised. It is volatile because
        /// CalculateTotalFilesCountAndSize reads it on a background task, and once it is set,
        /// totals that arrive late no longer change the statistics.
        /// </summary>
        private volatile bool _statisticsClosed = false;

        /// <summary>
        /// Batch limits for the reparse-point pass: 500 files per enumeration step and at most 5
        /// large files per batch. The normal pass uses 1000 and 5. _batchCountThreshold is also the
        /// count passed to BackupBatch.IsTimeToBackup.
        /// </summary>
        private const int _reparsePointBatchCountThreshold = 500;
        private const int _reparsePointLargeFilesPerBatchThreshold = 5;
        private const int _batchCountThreshold = 1000;
        private const int _largeFilesPerBatchThreshold = 5;
        private readonly ILocalBackupManager _localBackupManager;
        /// <summary>
        /// Set only when a remote policy was applied. GetScannerBackupset uses it to pick which
        /// scanner settings to load.
        /// </summary>
        private bool _wasRemoteBackupPolicyReceived;
        /// <summary>
        /// Computes fingerprints for ProcessBatch. It also collects the units it finds locked,
        /// which RunBackupImpl reads after the main passes. HandleLockedUnits switches its IsViaVss
        /// flag on and off around each group.
        /// </summary>
        private readonly FingerprintResolver _fingerprintResolver;

        public FileBackupPerformer(
            IBackupSession session,
            ICrossHostContext crossHostContext,
            IBackupPolicyRepository backupPolicyRepository,
            ExternalLibraryManager externalLib)
        {
            // These extensions are handed to the FingerprintResolver. With VssEverywhereEnabled
            // the resolver gets an empty list instead.
            var localeOnlyExtensions = ApplicationSettings.AlwaysProcessAsLockedExtensions;
            if (Config.Instance.VssEverywhereEnabled)
            {
                localeOnlyExtensions = Array.Empty<string>();
            }

            _fingerprintResolver = new FingerprintResolver(crossHostContext, externalLib, localeOnlyExtensions);

            Session = session.AgainstNull(nameof(session));
            // A default EndTime means the session has no end limit and no timer is created. If the
            // remaining time is already zero, the end is flagged at once, so the first
            // cancellation check stops the run.
            if (session.EndTime != default(DateTime))
            {
                var left = session.EndTimeLeft(DateTime.Now);
                if (left == default(TimeSpan))
                {
                    EndTimeReached();
                }
                else
                {
                    // System.Threading.Timer with a zero period fires once after the due time. The
                    // callback runs on a thread-pool thread and only sets the flag and raises a
                    // warning.
                    _endTimeTimer = new Timer(state =>
                    {
                        EndTimeReached();
                    }, null, left, TimeSpan.Zero);
                }
            }

            // The cancellation holds this performer so IsCanceled can read _endTimeReached, which
            // the timer sets later.
            _cancellation = new FileBackupCancellation(this, session);
            _localBackupManager = new LocalBackupManager(session.Account);
            _backupPolicyRepository = backupPolicyRepository;
        }

        /// <summary>
        /// Logs any failure on the current Operation and rethrows it unchanged, so callers still
        /// see the original exception.
        /// </summary>
        public void RunBackup()
        {
            try
            {
                RunBackupImpl();
            }
            catch (Exception ex)
            {
                Operation.Current?.Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Every cloud built here wraps a MetaDataCloud over the given cache and shares this
        /// performer's cancellation. RunBackupImpl rebuilds it for ImageStream, and RunReupload
        /// builds its own per reupload pass.
        /// </summary>
        private ICloud NewCloud(ICache cache, IBackupSession ses)
        {
            return CloudFactories.Create(ses, new MetaDataCloud(ses, cache, _cancellation), _cancellation);
        }

        /// <summary>
        /// Runs the session in this order: prepare, apply policies, load units, choose the filter
        /// and backup action for the option, back up local then UNC units, and handle reparse
        /// points and the three kinds of locked units. It then raises the final summary, applies
        /// retention and cleans the cache. The finally block drops network connections, logs out,
        /// disposes the timer and cloud, and saves the remote policy hash, even after a cancel or
        /// an exception.
        /// </summary>
        private void RunBackupImpl()
        {
            using (Operation op = this.Operation())
            {
                // Assigned inside whichever backupAction runs, because the filter is captured by
                // the lambdas. ProcessReparsePoints later receives whatever filter the last
                // backupAction call left, so it is null only if no backupAction ran.
                IBackupsetFilter filter;

                var remotePolicyApplier = new FileFolderRemotePolicyApplier(Session);
                var scheduleApplier = new ImageStreamScheduleApplier(Session);
                var policyApplier = new BackupPoliciesApplier(Session);

                using (IWindowsUserContext impersonation = WindowsUserContext.GetMultipleImpersonationContext(Session.CurrentOSUser, Session.CallingProcessName))
                {
                    // Stops early when the option is None or the session was cancelled during
                    // preparation, for example during the reupload pass. Nothing has been opened
                    // yet, so nothing needs cleaning up.
                    if (!PrepareForBackup(impersonation, out BackupOption option) || _cancellation.IsCanceled())
                    {
                        return;
                    }

                    // The user's SID and personal folders are read while impersonating, so they
                    // belong to the session's OS user. A policy counts as received only when
                    // RequestAndApplyRemotePolicy returns non-null.
                    if (!Session.IgnorePolicy)
                    {
                        OsUserInfo osUserInfo = new OsUserInfo();
                        try
                        {
                            impersonation.Logon();
                            SetCurrentOsUserInfo(osUserInfo);
                        }
                        finally
                        {
                            impersonation.Logout();
                        }

                        _wasRemoteBackupPolicyReceived = remotePolicyApplier.RequestAndApplyRemotePolicy(osUserInfo) != null;
                    }

                    // The schedule is applied for the session's OS user only if that user is in
                    // the admin group while impersonated. Otherwise it falls back to the
                    // LocalSystem domain and login.
                    var osUser = Session.CurrentOSUser;
                    try
                    {
                        impersonation.Logon();
                        if (!WindowsUserContext.AmIInAdminGroup())
                        {
                            osUser = WindowsUserContext.LocalSystemCredentials.DomainAndLogin;
                        }
                    }
                    finally
                    {
                        impersonation.Logout();
                    }

                    scheduleApplier.ApplyPolicy(Session.ImageStreamSettings, osUser);

                    policyApplier.RequestAndApply();

                    // The cache parameters reuse the session's fingerprint calculator, event bus
                    // and user cancellation. Cache.Load reads the database config from DB.DB.
                    var account = Session.Account;
                    var deltaResolver = new DeltaFactoryResolver(account);
                    var cacheParams = new CacheParams(account, Session.NetworkManager)
                    {
                        FingerprintCalculator = Session.FingerprintCalculator,
                        EventBus = Session.Bus,
                        UserCancellation = Session.UserCancellation,
                        DeltaFactoryResolver = deltaResolver
                    };

                    var cache = Cache.Load(DB.DB.Config(), cacheParams);

                    var cloud = NewCloud(cache, Session);

                    IEnumerable<DataUnit> units;
                    Fileset fileset = null;
                    // Exactly one unit source is used. IsImagestream is checked first, then
                    // IsBackupPolicy, then the backupset repository. Only the backupset source
                    // fills fileset, which OnlineBackupFilter later reads for exclusions.
                    if (option.HasFlag(BackupOption.IsImagestream))
                    {
                        units = _imageStreamRepository.Load(Session.Account, Session.ImageStreamSettings, Session.Id);
                    }
                    else if (option.HasFlag(BackupOption.IsBackupPolicy))
                    {
                        units = _backupPolicyRepository.LoadUnits();
                    }
                    else
                    {
                        units = _backupsetRepository.LoadUnits(Session.Account.Login, option, out fileset).ToList();
                    }

                    // UNC units are units whose own path is UNC, plus units the network manager
                    // reports as mapped to UNC. They are taken out of the local list and handled
                    // in ProcessUncUnits, with connections grouped per share.
                    var list = new List<DataUnit>(units);
                    var uncUnits = new List<DataUnit>();
                    uncUnits.AddRange(list.Where(unit => unit.Path().IsUnc()));
                    uncUnits.AddRange(Session.NetworkManager.GetUncMappedUnits(list));

                    // Exists() is checked while impersonating, so units the OS user cannot see, or
                    // that are gone, drop out of the local list.
                    impersonation.Logon();

                    cache.CleanupTempFolder();
                    cache.CleanupOrphanedCache();
                    VssSnapshot.CleanupOldVssCopies(Session.Account.Settings.FolderTemp);

                    var local = list
                        .Except(uncUnits)
                        .Where(unit => unit.Exists())
                        .ToList();

                    impersonation.Logout();

                    cache.CleanupTempFolder();
                    cache.CleanupOrphanedCache();
                    VssSnapshot.CleanupOldVssCopies(Session.Account.Settings.FolderTemp);

                    // Units left over are non-UNC units that failed the existence check. Of these,
                    // the ones whose path is not local are passed to cache.Keep instead of being
                    // backed up.
                    foreach (var unit in list.Except(uncUnits).Except(local))
                    {
                        if (!unit.Path().IsLocal())
                        {
                            cache.Keep(unit);
                        }
                    }

                    Action<IEnumerable<DataUnit>> postBackupAction = null;
                    Func<IReadOnlyCollection<DataUnit>, IReadOnlyCollection<DataUnit>> backupAction;
                    // From here only backupAction and postBackupAction differ between the three
                    // options. The later phases run the same for all of them.
                    filter = null;

                    if (option.HasFlag(BackupOption.IsImagestream))
                    {
                        // ImageStream runs start from an empty cache. The cloud built earlier over
                        // the loaded cache is disposed and rebuilt over the empty one.
                        cache = Cache.Empty;
                        cloud?.Dispose();
                        cloud = NewCloud(cache, Session);

                        var includeOstFilesFromAutodiscoveredOfflineMounts = Session.Account.Settings.BackupOstFiles;

                        backupAction
                            = unitsToBackup =>
                            {
                                // The filter takes its within-days limit from the first
                                // ImageStreamFolderUnit in the units of this call, and only when
                                // UseBackupWithinDays is set. Without a folder unit it uses the
                                // constructor without days. OST inclusion always comes from
                                // account settings.
                                var folder = unitsToBackup.OfType<ImageStreamFolderUnit>().FirstOrDefault();
                                if (folder != null)
                                {
                                    int? backupWithinDays = folder.UseBackupWithinDays
                                        ? folder.BackupWithinDays
                                        : (int?) null;

                                    filter = new AdvancedFolderBackupFilter(backupWithinDays, includeOstFilesFromAutodiscoveredOfflineMounts);
                                }
                                else
                                {
                                    filter = new AdvancedFolderBackupFilter(includeOstFilesFromAutodiscoveredOfflineMounts);
                                }

                                var reparsePoints = ProcessBackupsetFiles(
                                    Session,
                                    impersonation,
                                    filter,
                                    unitsToBackup,
                                    cloud);

                                return reparsePoints;
                            };

                        // Runs after all backup phases with local and UNC units combined. It does
                        // nothing if the session was cancelled.
                        postBackupAction = (unitsToBackup) =>
                        {
                            if (_cancellation.IsCanceled())
                            {
                                return;
                            }

                            ImageStreamPolicyApplier.Apply(Session, Session.ProtectRepository, unitsToBackup);
                        };
                    }
                    else if (option.HasFlag(BackupOption.IsBackupPolicy))
                    {
                        backupAction
                            = unitsToBackup =>
                            {
                                filter = BackupPolicyFilter.Create(_backupPolicyRepository);
                                var reparsePoints = ProcessBackupsetFiles(
                                    Session,
                                    impersonation,
                                    filter,
                                    unitsToBackup,
                                    cloud);

                                return reparsePoints;
                            };
                    }
                    else
                    {
                        // Scanner results are added only to plain online backups, not to
                        // LiveProtect ones. The scan runs while impersonating, and units already
                        // in the backupset are excluded from its results.
                        if (option.HasFlag(BackupOption.IsOnlineBackup) && !option.HasFlag(BackupOption.IsLiveProtect))
                        {
                            try
                            {
                                impersonation.Logon();
                                var scannerFiles = GetScannerBackupset(local);
                                local.AddRange(scannerFiles);
                            }
                            finally
                            {
                                impersonation.Logout();
                            }
                        }

                        // The filter is rebuilt on each call from account settings and the
                        // fileset's exclusions. Exclusions are null when no fileset was loaded.
                        backupAction
                            = unitsToBackup =>
                            {
                                filter = new OnlineBackupFilter(
                                    Session.Account.Settings,
                                    fileset?.GetExclusions()
                                );

                                var reparsePoints = ProcessBackupsetFiles(
                                    Session,
                                    impersonation,
                                    filter,
                                    unitsToBackup,
                                    cloud);

                                return reparsePoints;
                            };
                    }

                    if (op.IsDebugEnabled)
                    {
                        op.Debug("\r\nBackupSet: \r\n" +
                                 string.Join("\r\n", list.Select(item => item.Path())) + "\r\n");
                    }

                    // Impersonation stays on for the whole backup phase and is logged out in the
                    // finally block. The cache is disposed when the inner using ends.
                    impersonation.Logon();
                    try
                    {
                        using (cache)
                        {
                            var reparsePoints = new List<DataUnit>();
                            // Local units run first, then each UNC share. Either call can return
                            // null when cancelled mid-pass, so both results are null-checked
                            // before their reparse points are merged.
                            var r1 = backupAction(local);

                            IReadOnlyCollection<DataUnit> r2 = null;
                            r2 = ProcessUncUnits(cloud, uncUnits, backupAction);
                            if (r1 != null)
                            {
                                reparsePoints.AddRange(r1);
                            }

                            if (r2 != null)
                            {
                                reparsePoints.AddRange(r2);
                            }

                            if (reparsePoints.Count > 0)
                            {
                                ProcessReparsePoints(cloud, reparsePoints, filter, Session, impersonation);
                            }

                            // LockedUnits holds what the fingerprint resolver met as locked during
                            // the passes above. They are retried through ProcessLockedUnits under
                            // VSS.
                            IReadOnlyCollection<DataUnit> locked = _fingerprintResolver.LockedUnits;

                            if (locked.Any())
                            {
                                op.Operation("Handle locked", () =>
                                {
                                    HandleLockedUnits(locked, impersonation, cloud,
                                        ProcessLockedUnits);
                                });
                            }

                            // Units already in the resolver's locked set are skipped here, so one
                            // file is not snapshotted twice. The list is replaced right away, so
                            // new reports from ProtectLocal during the locked passes start in an
                            // empty list.
                            var lockedUnitsForLocalBackup = _lockedUnitsForSynchronizationOfLocalBackup
                                .Where(it => !locked.Contains(it))
                                .ToArray();
                            _lockedUnitsForSynchronizationOfLocalBackup = new List<DataUnit>();
                            if (option.HasFlag(BackupOption.IsOnlineBackup) && lockedUnitsForLocalBackup.Any())
                            {
                                op.Operation("Handle lockedUnitsForLocalBackup", () =>
                                {
                                    HandleLockedUnits(lockedUnitsForLocalBackup, impersonation, cloud,
                                        ProcessLockedUnitsForLocalBackupSynchronization);
                                });
                            }

                            // All uploads are awaited before the cloud is asked which units it
                            // found locked, so that report covers every upload queued so far.
                            cloud.WaitForPendingUploads();

                            op.Operation("Handle cloud locked units", () =>
                            {
                                HandleCloudLockedDataUnits(cloud, impersonation);
                            });

                            if (postBackupAction != null)
                            {
                                op.Info("Executing post backup action");
                                postBackupAction(local.Concat(uncUnits));
                            }
                        }

                        // The summary is raised before retention runs. Setting _statisticsClosed
                        // afterwards keeps a slow background count from changing totals that were
                        // already reported.
                        Session.Bus.Event<BackupSummaryEvent>().Raise(Session.GetSummary());
                        _statisticsClosed = true;

                        if (_cancellation.IsCanceled())
                        {
                            return;
                        }

                        // Retention is chosen by option. IsBackupPolicy sessions apply the session
                        // policy's removal of deleted files, and other online sessions apply the
                        // local policy applier with the cache.
                        if (option.HasFlag(BackupOption.IsBackupPolicy))
                        {
                            var policy = new FileFolderRetentionPolicy(Session, _imageStreamRepository);
                            policy.ApplyRemoveDeletedPolicy(Session.BackupPolicy);
                        }
                        else
                        if (option.HasFlag(BackupOption.IsOnlineBackup))
                        {
                            FileFolderLocalPolicyApplier.ApplyPolicy(Session, _imageStreamRepository, _backupsetRepository, cache, _cancellation);
                        }

                        if (_cancellation.IsCanceled())
                        {
                            return;
                        }

                        Session.Bus.Event<Info>().Raise(Resources.ClearingCache);
                        cache.Cleanup();
                        Session.Bus.Event<Info>().Raise(Resources.CacheCleared);
                    }
                    finally
                    {
                        // The order matters: network connections are dropped while still
                        // impersonating, and the timer is disposed so EndTimeReached cannot fire
                        // after the run. Cloud disposal and orphaned-cache cleanup come last.
                        Session.NetworkManager.DropAllNetworkConnections();

                        impersonation.Logout();

                        if (_endTimeTimer != null)
                        {
                            _endTimeTimer.Dispose();
                            _endTimeTimer = null;
                        }

                        remotePolicyApplier.SaveHashOfRemotePolicy();
                        cloud.Dispose();
                        cache.CleanupOrphanedCache();
                    }
                }
            }
        }

        /// <summary>
        /// Fills the info for a real user from the current Windows identity and the personal
        /// folders. When running as LocalSystem or NetworkService it loads the stored OS user
        /// record instead.
        /// </summary>
        private void SetCurrentOsUserInfo(OsUserInfo osUserInfo)
        {
            if (!WindowsUserContext.AmILocalSystem() && !WindowsUserContext.AmINetworkService())
            {
                osUserInfo.Sid = WindowsIdentity.GetCurrent().User?.Value;
                osUserInfo.PersonalFolders = FolderHelper.GetPersonalFolders();
                return;
            }

            // Failure to read the stored record is only logged. The info keeps its default values
            // and the remote policy request goes ahead without them.
            try
            {
                var repository = new OsUserRepository(DB.DB.Config());
                var osUserInfoFromDb = repository.Load();
                if (osUserInfoFromDb != null)
                {
                    osUserInfo.Sid = osUserInfoFromDb.Sid;
                    osUserInfo.PersonalFolders = osUserInfoFromDb.PersonalFolders;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// The cloud's locked list is read and cleared before anything else, so the same units are
        /// not reported twice.
        /// </summary>
        private void HandleCloudLockedDataUnits(
            ICloud cloud,
            IWindowsUserContext impersonation)
        {
            var cloudLocked = cloud.GetLockedDataUnits();
            cloud.ClearLockedDataUnits();
            if (!cloudLocked.Any())
            {
                return;
            }

            // For ImageStream sessions that are not reupload sessions, cloud-locked files are only
            // reported. Every file fails when VSS for ImageStream is disabled; otherwise only
            // MidaBex temporary files fail, and nothing is done here for the rest.
            if (!(Session is ReuploadBackupSession) && Session.BackupType.HasAll(BackupType.ImageStream))
            {
                foreach (var item in cloudLocked)
                {
                    if (!ApplicationSettings.EnableVssForImageStream)
                    {
                        var message = Resources.LockedFileBackupNotSupportedException_ForImagestream_Locked_files_backup_for_Advanced_Folder_Backup_is_not_supported_;
                        Session.Bus.Event<FileFailed>().Raise(Args.FileFailed(item, message));
                    }
                    else
                    {
                        if (_midaBexTmpFilter.IsMidaBexTemp(item))
                        {
                            Session.Bus.Event<FileFailed>().Raise(Args.FileFailed(item, $"Advanced folder backup for Midabex temporary files is not available."));
                        }
                    }
                }
            }
            else
            {
                // Other sessions retry cloud-locked files through VSS in ProcessLockedUnits and
                // wait for the uploads that queues.
                HandleLockedUnits(cloudLocked, impersonation, cloud,
                    ProcessLockedUnits);

                cloud.WaitForPendingUploads();
            }
        }

        /// <summary>
        /// Splits the locked units into groups with LockedFilesEnumerator and passes each group to
        /// the given action: ProcessLockedUnits or the local-backup variant. Empty input returns at
        /// once.
        /// </summary>
        private void HandleLockedUnits(
            IReadOnlyCollection<DataUnit> locked,
            IWindowsUserContext impersonation,
            ICloud cloud,
            Action<IReadOnlyCollection<DataUnit>, ICloud, IWindowsUserContext, string> processLockedUnitsAction)
        {
            if (!locked.Any())
            {
                return;
            }

            var tempFolder = Session.Account.Settings.FolderTemp;

            Operation.Current?.Info("Found [{0}] locked files", locked.Count);
            Operation.Current?.Debug("Will use temp folder=[{0}]", tempFolder);

            Session.Bus.Event<Info>().Raise(Resources.ProcessingLockedFiles);

            var enumerator = new LockedFilesEnumerator(locked);
            foreach (var group in enumerator.Enumerate())
            {
                try
                {
                    // The flag is set only while a group is processed and cleared in finally, so
                    // fingerprinting outside these groups is never marked as VSS-based, even when
                    // an action throws.
                    _fingerprintResolver.IsViaVss = true;
                    processLockedUnitsAction(group, cloud, impersonation, tempFolder);
                }
                finally
                {
                    _fingerprintResolver.IsViaVss = false;
                }
            }
        }

        /// <summary>
        /// Returns false when the option is None or the session was cancelled. Otherwise it raises
        /// the opening summary, requests the encryption key, runs all pending server-side
        /// re-uploads and loads ransomware settings before returning true.
        /// </summary>
        private bool PrepareForBackup(
            IWindowsUserContext impersonation,
            out BackupOption option)
        {
            using (Operation op = this.Operation())
            {
                option = Session.BackupOption;

                // Clears the locked list from any earlier run on this instance before the reupload
                // pass, whose ProtectLocal is skipped anyway.
                _lockedUnitsForSynchronizationOfLocalBackup = new List<DataUnit>();

                op.Info("BackupOption = [{0}]", option);
                op.Debug("SpeedThrottling is enabled: {0}" + (Session.Throttler.Settings.SpeedThrottlingEnabled ? 
                    ", max speed is limited to: {1} Kb/s" : ""), 
                    Session.Throttler.Settings.SpeedThrottlingEnabled,
                    Session.Throttler.Settings.SpeedThrottlingKbPerSecond
                );
                if (option == BackupOption.None)
                {
                    op.Info("Ignore this backup option.");
                    return false;
                }

                // This first summary carries only the account, type, description and time window.
                // File counts are added later through Session.GetSummary.
                Session.Bus.Event<BackupSummaryEvent>().Raise(new BackupSummary()
                {
                    AccountName = Session.Account.Login,
                    BackupType = Session.BackupType,
                    BackupTypeDescription = BackupOptionDescription.Get(Session.BackupOption),
                    StartTime = Session.StartTime,
                    EndTime = Session.EndTime
                });

                op.Operation("Requesting for EncKey...", () => Session.Account.GetEncKey(), 0, ReportLogModes.Normal);

                // Re-uploads run before the main backup and can take long, which is why
                // cancellation is checked right after.
                RequestAndRunReupload(impersonation);

                if (_cancellation.IsCanceled())
                {
                    return false;
                }

                RequestRansomwareSettings();

                return true;
            }
        }

        /// <summary>
        /// The detector is built from settings fetched from the server. The token getter and
        /// refresh callback read the global account, not the session account, for auth.
        /// </summary>
        private void RequestRansomwareSettings()
        {
            using (Operation op = this.Operation())
            {
                var infiniscaleServer = new InfiniscaleServer(Session.Account.Credentials);

                var settings = infiniscaleServer.GetRansomwareSettings(
                    () => Global.Account.AuthToken,
                    () => { Global.Account.RefreshInformation(); });
                _ransomwareDetector = new RansomwareDetector(settings);
            }
        }

        /// <summary>
        /// Backs up files reached through reparse points that the main passes returned.
        /// VSS-converted units are first turned back into their originals, and one unit per path
        /// root is enumerated so VSS snapshots can be made per volume. The units are then converted
        /// into those snapshots, except network paths and units that fail to convert, and the
        /// result is enumerated and batched like ProcessBackupsetFiles with the reparse limits.
        /// </summary>
        private void ProcessReparsePoints(
            ICloud cloud,
            IReadOnlyCollection<DataUnit> reparsePoints,
            IBackupsetFilter filter,
            IBackupSession ses,
            IWindowsUserContext impersonation)
        {
            using (Operation op = this.Operation())
            {
                if (reparsePoints.Count == 0)
                {
                    return;
                }

                var fileErrorHandler = new FileErrorHandler(ses.Bus);
                // Attaches the resolver's handler, so file errors reach the resolver, and detaches
                // it in the finally block below.
                fileErrorHandler.FileError += _fingerprintResolver.FileErrorHandlerOnFileError;

                reparsePoints = reparsePoints
                                .Select(item =>
                                {
                                    var vssUnit = item as IVssSnapshotDataUnit;
                                    if (vssUnit == null)
                                    {
                                        return item;
                                    }

                                    return vssUnit.OriginalUnit;
                                })
                                .ToArray();

                // This first enumerator only finds roots. It is replaced below if any unit really
                // was converted to a snapshot path.
                var enumerator = new ReparsePointEnumerator(reparsePoints.ToList(), filter, ses.NetworkManager, ses.Bus);

                // Create VSS snapshots for each rooted root path
                var roots = new Dictionary<string, DataUnit>();

                // GetPathRoot gives one key per volume or share, for example "C:\" for
                // "C:\data\link\file.txt". The first unit seen for each root stands for it, and
                // pending uploads are awaited whenever a new root appears.
                foreach (var unit in enumerator.NextFiles(
                    _batchCountThreshold, 1.GB(), _largeFilesPerBatchThreshold, null,
                    fileErrorHandler).SelectMany(i => i))
                {
                    var root = Alphaleonis.Win32.Filesystem.Path.GetPathRoot(unit.Path());
                    if (!roots.ContainsKey(root))
                    {
                        roots.Add(root, unit);
                        cloud.WaitForPendingUploads();
                    }
                }

                var vss = new VssSnapshotEverywhere(ses);
                vss.Create(roots.Values, impersonation, ses.SessionCancellation);

                if (vss.IsVssEnabled)
                {
                    // Convert actual units
                    reparsePoints =
                        reparsePoints
                            .Select(unit =>
                            {
                                DataUnit filesDataUnit;
                                INetworkConnection netConnection;
                                // Network paths are never converted and keep their original path.
                                if (enumerator.IsNetworkPath(unit.Path(), out netConnection))
                                {
                                    return unit;
                                }

                                // A unit that fails to convert is logged and falls back to its
                                // original path, so one failure does not stop the others.
                                try
                                {
                                    filesDataUnit = vss.ConvertUnit(unit);
                                }
                                catch (Exception ex)
                                {
                                    op.Error(ex,
                                        $"Can't convert '{unit.Path()}' to VSS snapshot item. Will use original path.");
                                    filesDataUnit = unit;
                                }

                                return filesDataUnit;
                            }).ToArray();

                    if (reparsePoints.OfType<IVssSnapshotDataUnit>().Any())
                    {
                        enumerator = new ReparsePointEnumerator(reparsePoints.ToList(), filter, ses.NetworkManager, ses.Bus);
                    }
                }

                try
                {
                    var batch = new BackupBatch();

                    // Each file group is counted into the backupset statistics before conversion.
                    // Units that convert to null are dropped, and empty groups skip batching.
                    foreach (var files in enumerator.NextFiles(_reparsePointBatchCountThreshold,
                        _reparsePointLargeFileThreshold, _reparsePointLargeFilesPerBatchThreshold, vss,
                        fileErrorHandler))
                    {
                        if (_cancellation.IsCanceled())
                        {
                            return;
                        }

                        ses.Statistics.BackupsetFilesCount += files.Count;
                        ses.Statistics.BackupsetFilesSize += files.Sum(l => l.Size);

                        var convertedFiles = files
                            .Select(vss.ConvertUnit)
                            .Where(item => item != null)
                            .ToList();

                        if (!convertedFiles.Any())
                        {
                            continue;
                        }

                        batch.Add(convertedFiles);
                        // ProcessBatch returns true after an upload, and a fresh batch starts
                        // then. Otherwise the same batch keeps growing.
                        if (ProcessBatch(ses, cloud, batch))
                        {
                            batch = new BackupBatch();
                        }

                        if (_cancellation.IsCanceled())
                        {
                            return;
                        }
                    }

                    // What is left in the batch is marked IsLast and sent, which lets
                    // IsTimeToBackup upload it even below the thresholds.
                    if (!batch.IsEmpty)
                    {
                        batch.IsLast = true;
                        ProcessBatch(ses, cloud, batch);
                    }
                }
                finally
                {
                    fileErrorHandler.FileError -= _fingerprintResolver.FileErrorHandlerOnFileError;
                }
            }
        }

        /// <summary>
        /// Retries units that the local backup uploader reported as locked, for accounts with local
        /// backup on. Local paths are snapshotted with VSS, reupload units are skipped, and the
        /// snapshot copies are given to the local uploader only, without cloud upload.
        /// </summary>
        private void ProcessLockedUnitsForLocalBackupSynchronization(IReadOnlyCollection<DataUnit> locked,
            ICloud cloud, IWindowsUserContext impersonation, string tempFolder)
        {
            using (Operation op = this.Operation())
            {
                if (!Session.Account.IsLocalBackupOn)
                {
                    return;
                }

                op.Info("Starting to work with locked files for synchronization of local backup...");

                // Only local-drive units are snapshotted. Non-local units still get a failure
                // below if the snapshot cannot be made.
                var toCopy = locked.Where(u => u.Path().IsLocal()).ToArray();
                using (var snapshot = new VssSnapshot(Session))
                {
                    try
                    {
                        snapshot.Create(toCopy, impersonation, Session.SessionCancellation);
                    }
                    catch (Exception exception)
                    {
                        op.Error(exception);

                        // If the snapshot fails, every unit in the group fails with the same
                        // message, not just the local ones.
                        foreach (var item in locked)
                        {
                            Session.Bus.Event<FileFailed>().Raise(
                                Args.FileFailed(item,
                                    Resources.FileBackupPerformer_ProcessLockedUnits_Cannot_create_a_VSS_copy));
                        }

                        return;
                    }

                    var backupsToProtectLocally = new List<DataUnit>();
                    // Per-unit conversion errors raise a failure for that unit only, and the rest
                    // continue. Null copies are skipped.
                    foreach (var item in locked.Where(i => i.BackupOption != BackupOption.IsReupload))
                    {
                        try
                        {
                            var copy = snapshot.ConvertUnit(item);
                            if (copy != null)
                            {
                                backupsToProtectLocally.Add(copy);
                            }
                        }
                        catch (Exception ex)
                        {
                            op.Error(ex, item.Path());
                            Session.Bus.Event<FileFailed>()
                                .Raise(Args.FileFailed(item, ex.Message));
                        }
                    }

                    if (!backupsToProtectLocally.Any())
                    {
                        return;
                    }

                    Session.Bus.Event<Info>().Raise(Resources.FileBackupPerformer_ProcessBatch_Protecting_files_locally___);

                    var localBackupUploader = _localBackupManager.CreateLocalBackupUploader(Session);
                    // checkLock false because these copies come from the snapshot and are not
                    // checked for locks again.
                    localBackupUploader.Protect(backupsToProtectLocally, checkLock: false);

                    localBackupUploader.Complete();
                }
            }
        }

        /// <summary>
        /// Retries units locked during the backup through a VSS snapshot of local units. Unlike the
        /// local-backup variant, an exception from snapshot.Create is not caught here and reaches
        /// the caller. Non-local units always fail with a message.
        /// </summary>
        private void ProcessLockedUnits(
            IReadOnlyCollection<DataUnit> locked,
            ICloud cloud,
            IWindowsUserContext impersonation,
            string tempFolder)
        {
            using (Operation op = this.Operation(locked.Count))
            {
                var toCopy = locked.Where(u => u.Path().IsLocal()).ToArray();
                using (var snapshot = new VssSnapshot(Session))
                {
                    snapshot.Create(toCopy, impersonation, Session.SessionCancellation);

                    // Converted units are split by their reupload flag. For example, three locked
                    // files with one IsReupload file give a key false list of two and a key true
                    // list of one; null conversions are dropped from both.
                    var lockedGroups = toCopy
                        .GroupBy(copy => copy.BackupOption == BackupOption.IsReupload)
                        .ToDictionary(
                            group => @group.Key,
                            group => @group.Select(snapshot.ConvertUnit).Where(item => item != null).ToList());

                    if (lockedGroups.ContainsKey(false))
                    {
                        // Normal locked units go up as one batch marked IsLast, which lets
                        // IsTimeToBackup upload them even if the group is small.
                        var singleBatch = new BackupBatch() {IsLast = true};
                        singleBatch.Add(lockedGroups[false]);
                        ProcessBatch(Session, cloud, singleBatch);
                    }

                    if (lockedGroups.ContainsKey(true))
                    {
                        // RunReupload keeps calling its function until it returns an empty list.
                        // wasRun makes this one return the reupload group once and then empty, so
                        // exactly one reupload pass runs.
                        var wasRun = false;
                        RunReupload(() =>
                        {
                            if (wasRun)
                            {
                                return new List<DataUnit>();
                            }

                            wasRun = true;
                            return lockedGroups[true];
                        }, impersonation);
                    }

                    foreach (var item in locked.Except(toCopy))
                    {
                        Session.Bus.Event<FileFailed>().Raise(Args.FileFailed(item,
                            Resources.FileBackupPerformer_ProcessLockedUnits_Cannot_backup_locked_files_from_not_local_drives_evtmsg));
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the timer thread, so the app culture is set there first for the warning text.
        /// The flag makes FileBackupCancellation report cancelled from now on.
        /// </summary>
        private void EndTimeReached()
        {
            LocalizationManager.SetAppCultureToCurrentThread();
            _endTimeReached = true;
            Session.Bus.Event<Warn>().Raise(Resources.FileBackupPerformer_EndTimeReached_Backup_End_Time_reached_evtmsg);
        }

        /// <summary>
        /// Pages through the server's reupload list. The lambda captures startId, and each call
        /// writes the highest file id it got back into it, so the next page starts from there.
        /// </summary>
        private void RequestAndRunReupload(IWindowsUserContext impersonation)
        {
            Session.Bus.Event<Info>().Raise(Resources.SyncingWithCloud);

            long startId = 0;

            RunReupload(() => GetReuploadFiles(startId, out startId), impersonation);

            Session.Bus.Event<Info>().Raise(Resources.SyncingWithCloudComplete);
        }

        /// <summary>
        /// Runs backups through a separate ReuploadBackupSession on a new event bus, with a fresh
        /// reupload cache and cloud per page. The do-while fetches first: the first pass has an
        /// empty list, so it only calls func, then each non-empty list is backed up before the next
        /// fetch. An empty result ends the loop.
        /// </summary>
        private void RunReupload(Func<List<DataUnit>> func, IWindowsUserContext impersonation)
        {
            using (Operation op = this.Operation())
            {
                using (var reuploadSession = new ReuploadBackupSession(new EventBus(), Session))
                {
                    var toReupload = new List<DataUnit>();
                    do
                    {
                        if (toReupload.Count > 0)
                        {
                            var deltaResolver = new DeltaFactoryResolver(reuploadSession.Account);
                            var newCache = ReuploadFileCache.New(reuploadSession, DB.DB.Config(), deltaResolver);

                            op.Operation("Reupload",
                                () =>
                                {
                                    using (var cloud = NewCloud(newCache, reuploadSession))
                                    {
                                        // uploadOnlyUnique is false, so reupload passes hand every
                                        // fingerprint to cloud.Protect, not only unique ones.
                                        ProcessBackupsetFiles(
                                            reuploadSession,
                                            impersonation,
                                            new ReuploadFilter(),
                                            toReupload,
                                            cloud,
                                            uploadOnlyUnique: false);
                                    }
                                },
                                toReupload.Count);

                            newCache.Cleanup();
                        }

                        // Checked between pages. A page already fetched is dropped if cancellation
                        // arrives after the fetch and before its backup.
                        if (_cancellation.IsCanceled())
                        {
                            return;
                        }

                        toReupload = func();
                    } while (toReupload.Count > 0);
                }
            }
        }

        /// <summary>
        /// Fetches up to 5000 reupload entries after startId. endId is the largest returned id, or
        /// startId when none come back. For example, startId 0 with ids 12, 40 and 33 gives endId
        /// 40.
        /// </summary>
        private List<DataUnit> GetReuploadFiles(long startId, out long endId)
        {
            using (Operation op = this.Operation())
            {
                endId = startId;

                var req = new GetReuploadFilesRequest()
                {
                    FileId = startId,
                    FilesCount = 5000,
                    SystemName = $"{Environment.MachineName}"
                };

                if (op.IsDebugEnabled)
                {
                    op.Debug("Fetching re-upload files. FileId=[{0}], FilesCount=[{1}]", req.FileId, req.FilesCount);
                }

                GetReuploadFilesResult result;
                try
                {
                    var credentialsProvider = new CredentialsProvider(Session.Account);
                    using (var ws = WS.Init<IBackupDataService>(10))
                    {
                        // An InvalidToken result becomes InvalidAuthTokenException inside the
                        // call, which is the signal CallWithTokenRenew receives. Credentials are
                        // read from the provider on each attempt.
                        result = AuthHelper.CallWithTokenRenew<GetReuploadFilesResult>(
                            cp =>
                            {
                                req.UserName = cp.Login;
                                req.Token = cp.AuthToken;
                                var getReuploadFilesResult = ws.Channel.GetReuploadFiles(req);
                                if (getReuploadFilesResult.Result == GetReuploadFilesResultEnum.InvalidToken)
                                {
                                    throw new InvalidAuthTokenException();
                                }

                                return getReuploadFilesResult;
                            },
                            credentialsProvider,
                            "GetReuploadFiles"
                        );
                    }
                }
                catch (Exception ex)
                {
                    op.Error(ex);
                    return new List<DataUnit>();
                }

                if (result.Result == GetReuploadFilesResultEnum.Ok)
                {
                    if (op.IsDebugEnabled)
                    {
                        op.Debug("Server returned [{0}] re-upload files.", result.Files.Count);
                    }

                    var list = new List<DataUnit>();
                    foreach (ReuploadFileInfo file in result.Files)
                    {
                        if (file.Id > endId)
                        {
                            endId = file.Id;
                        }

                        // Each entry becomes a backupset file marked IsReupload.
                        // ProcessLockedUnits and the local-backup variant use this flag to route
                        // such units separately.
                        list.Add(new BackupsetFile(file.FileName)
                        {
                            BackupOption = BackupOption.IsReupload
                        });
                    }

                    if (op.IsDebugEnabled)
                    {
                        op.Debug("Last re-upload FileId=[{0}]", endId);
                    }

                    return list;
                }

                // Any result other than Ok is logged and treated as no more files.
                op.Error("Server response=[{0}]", result.Result);
                return new List<DataUnit>();
            }
        }

        /// <summary>
        /// Groups UNC units by network connection, opens each connection, waits for access and runs
        /// backupAction per group. It returns the merged reparse points. For ImageStream sessions
        /// it then syncs the folder's stored UNC mapping with the mappings used.
        /// </summary>
        private IReadOnlyCollection<DataUnit> ProcessUncUnits(
            ICloud cloud,
            IReadOnlyCollection<DataUnit> units,
            Func<IReadOnlyCollection<DataUnit>, IReadOnlyCollection<DataUnit>> backupAction)
        {
            using (Operation op = this.Operation())
            {
                var grouped = new Dictionary<INetworkConnection, List<DataUnit>>();
                foreach (var unit in units)
                {
                    var path = unit.Path();
                    // A file is grouped by its parent folder, for example "\\srv\share\docs\a.txt"
                    // by "\\srv\share\docs". A container uses its own path.
                    if (!unit.IsContainer)
                    {
                        path = Alphaleonis.Win32.Filesystem.Path.GetDirectoryName(path);
                    }

                    if (path.IsUnc())
                    {
                        // Credentials stored on an ImageStream folder are registered first, so the
                        // lookup below can return a connection with them.
                        var folderUnit = unit as ImageStreamFolderUnit;
                        if (folderUnit?.Credentials != null)
                        {
                            var connectionToAdd = new NetworkConnection(path, folderUnit.Credentials);
                            Session.NetworkManager.AddConnection(connectionToAdd);
                        }

                        // Falls back to a guest connection when no known connection matches. Units
                        // on the same connection object end up in one group.
                        var nc = Session.NetworkManager.GetNetConnection(path)
                                 ?? Session.NetworkManager.NewGuestNetConnection(path);

                        if (!grouped.TryGetValue(nc, out var list))
                        {
                            list = new List<DataUnit>();
                            grouped[nc] = list;
                        }

                        list.Add(unit);
                    }
                    else
                    {
                        op.Warn("Ignoring backup of [{0}] because it is not a UNC path.", path);
                    }
                }

                var result = new List<DataUnit>();
                foreach (var pair in grouped)
                {
                    var nc = pair.Key;
                    var ufg = pair.Value;

                    try
                    {
                        // On a mapped connection every unit in the group is mapped onto the local
                        // name and remote name. RefreshImageStreamMapping later reads these mapped
                        // roots.
                        Session.NetworkManager.OpenNetConnection(nc);
                        if (nc.IsMapped)
                        {
                            ufg.ForEach(u => { u.MapTo(nc.LocalName, nc.RemoteName); });
                        }
                    }
                    catch (Exception ex)
                    {
                        // The event message is localized, while the log text is built in fixed
                        // English. Every unit in the group is failed and skipped, and the next
                        // group continues.
                        var msg = string.Format(Resources.FileBackupPerformer_ProcessUncUnits_Cannot_connect_to___0___with___1______2_,
                            nc.RemoteName, nc.Login, ex.Message);

                        var log4NetOnlyMsg = "Cannot connect to [" + nc.RemoteName + "] with [" + nc.Login + "] - " +
                                             ex.Message;

                        op.Error(ex, log4NetOnlyMsg);

                        Session.Bus.Event<Error>().Raise(msg);
                        MarkFailedUnc(cloud, ufg, msg);

                        continue;
                    }

                    // Waits up to about 30 seconds for the share to become readable. An exception
                    // here fails the whole group the same way a connection error does.
                    try
                    {
                        AwaitAccessToNetworkConnection(nc);
                    }
                    catch (Exception exception)
                    {
                        op.Error(exception);
                        Session.Bus.Event<Error>().Raise(exception.Message);

                        MarkFailedUnc(cloud, ufg, exception.Message);

                        continue;
                    }

                    var r2 = backupAction(ufg);
                    if (r2 != null)
                    {
                        result.AddRange(r2);
                    }
                }

                if (Session.BackupType.HasAll(BackupType.ImageStream))
                {
                    RefreshImageStreamMapping(grouped);
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Picks one mapping used in this run and writes it to the session's ImageStream folder
        /// settings, uploading the settings only when the stored pair differs in a case-insensitive
        /// compare. First throws if no folder's PathHashId equals Session.Id.
        /// </summary>
        private void RefreshImageStreamMapping(Dictionary<INetworkConnection, List<DataUnit>> grouped)
        {
            using (Operation op = this.Operation())
            {
                var usedAdvFolderPaths = grouped
                    .Where(item => item.Value.Any(unit => unit.IsMapped))
                    .ToArray();

                var isf = Session.ImageStreamSettings.ImageStreamFolders.First(item => item.PathHashId == Session.Id);

                string networkPath = null;
                string localPath = null;

                if (usedAdvFolderPaths.Any())
                {
                    // Takes the first mapped unit from each used connection, sorts them by local
                    // root and keeps the first. If drives Z: and Y: map two shares, the Y: mapping
                    // is chosen and a warning lists both.
                    var unitsToSelectFrom = usedAdvFolderPaths
                        .Select(item => item.Value.First(unit => unit.IsMapped))
                        .OrderBy(item => item.MappedLocalRoot)
                        .ToArray();

                    var selected = unitsToSelectFrom.First();

                    if (unitsToSelectFrom.Length > 1)
                    {
                        op.Warn("Found several mappings under one network path: " +
                                string.Join(",",
                                    unitsToSelectFrom.Select(
                                        unit => $"'{unit.MappedLocalRoot}' = '{unit.MappedRemoteRoot}'")) +
                                ". Will select only one (first) mapping.");
                    }

                    networkPath = selected.MappedRemoteRoot;
                    localPath = selected.MappedLocalRoot;

                    op.Info($"'{localPath}' = '{networkPath}' for ImageStream folder '{Session.Id}'.");
                    op.Info(
                        $"Current ImageStream folder mapping: [{isf.FolderPathUncMappedPart}]=[{isf.FolderPathUncMappedPartAlias}].");
                }

                // When no unit was mapped, both values stay null. Compare treats null and null as
                // equal, so a stored non-null mapping counts as different and is cleared to null
                // and uploaded.
                var isAliasesEqual = string.Compare(localPath, isf.FolderPathUncMappedPartAlias,
                    StringComparison.OrdinalIgnoreCase) == 0;

                var isPathMapped = string.Compare(networkPath, isf.FolderPathUncMappedPart,
                    StringComparison.OrdinalIgnoreCase) == 0;

                if (!isAliasesEqual || !isPathMapped)
                {
                    op.Info("Mapping will be updated on the ImageStream cloud settings...");

                    isf.FolderPathUncMappedPart = networkPath;
                    isf.FolderPathUncMappedPartAlias = localPath;

                    op.Operation("Uploading ImageStreamSettings...",
                        () => { return _imageStreamRepository.UploadSettings(Session.Account, Session.ImageStreamSettings); });
                }
            }
        }

        /// <summary>
        /// Each unit counts toward the backupset file total, raises a failure and is marked skipped
        /// in the cloud.
        /// </summary>
        private void MarkFailedUnc(ICloud cloud, IEnumerable<DataUnit> uncUnits, string error)
        {
            foreach (var unit in uncUnits)
            {
                Session.Statistics.BackupsetFilesCount++;
                Session.Bus.Event<FileFailed>().Raise(Args.FileFailed(unit, error));
                cloud.Skip(unit);
            }
        }

        /// <summary>
        /// Polls folder access once a second for up to 30 tries, and raises the waiting event only
        /// before the first sleep. If access never comes, AccessFolder is called on the long path,
        /// and the caller treats any exception from it as a failure for the whole group.
        /// </summary>
        private void AwaitAccessToNetworkConnection(INetworkConnection nc)
        {
            var remoteName = Alphaleonis.Win32.Filesystem.Path.GetLongPath(nc.RemoteName);
            var wasWaiting = 0;

            bool accessGranted;
            while (!(accessGranted = PathUtils.CanAccessFolder(remoteName)) && wasWaiting < 30)
            {
                using (Operation op = this.Operation())
                {
                    if (wasWaiting == 0)
                    {
                        Session.Bus.Event<Info>().Raise(
                            string.Format(Resources.FileBackupPerformer_AwaitAccessToNetworkConnection_Awaiting_access_to__0_EventMsg,
                                nc.RemoteName)
                        );
                    }

                    wasWaiting++;
                    Thread.Sleep(1000);
                }
            }

            if (accessGranted)
            {
                Session.Bus.Event<Info>()
                    .Raise(Resources
                        .FileBackupPerformer_AwaitAccessToNetworkConnection_Access_granted_EventMsg);
            }
            else
            {
                PathUtils.AccessFolder(remoteName);
            }
        }

        /// <summary>
        /// Runs the smart scanner and returns the files it found, minus the backupset units and all
        /// ImageStream folder paths. It returns an empty list when there are no settings, DoNotScan
        /// is set, or the session is cancelled before or during the scan.
        /// </summary>
        private List<DataUnit> GetScannerBackupset(IEnumerable<DataUnit> excludeUnits)
        {
            var settingsRepository = new ScanSettingsRepository(Session.Account, DB.DB.Config());
            // The load argument is true only when no remote policy was received and the backup
            // type lacks CustomizedFileOfflineBackup.
            SmartScannerSettings settings = settingsRepository.Load(!_wasRemoteBackupPolicyReceived && !Session.BackupType.HasFlag(BackupType.CustomizedFileOfflineBackup));

            var scanner = settings == null ? null : new DorbeVex.Library.FileSystem.SmartScanner.SmartScanner(settings, null);
            if (scanner == null || scanner.SmartScannerSettings.DoNotScan)
            {
                return new List<DataUnit>();
            }

            Session.Bus.Event<Info>().Raise(Resources.FileBackupPerformer_GetScannerBackupset_Scanning_filesystem_evtmsg);

            if (_cancellation.IsCanceled())
            {
                return new List<DataUnit>();
            }

            // The scan runs on its own, with an empty accumulator callback. Polling every second
            // lets a cancellation stop the wait within about a second.
            scanner.ScanStart(accumulator => { });
            do
            {
                if (_cancellation.IsCanceled())
                {
                    return new List<DataUnit>();
                }

                Thread.Sleep(1000);
            } while (scanner.IsScanning);

            // Exclusions are applied after the scan ends, to the result set only. PathWeak is used
            // for the backupset units.
            foreach (var unit in excludeUnits)
            {
                scanner.SmartScannerSettings.ExcludeFromResults(unit.PathWeak());
            }

            var isPaths = _imageStreamRepository.Load(Session.Account, null);
            foreach (var isPath in isPaths.Select(f => f.Path()))
            {
                scanner.SmartScannerSettings.ExcludeFromResults(isPath);
            }

            var scannerFilesCount = scanner.SmartScannerSettings.SmartScannerFilesCount;
            Session.Bus.Event<Info>()
                .Raise(string.Format(Resources.FileBackupPerformer_GetScannerBackupset_Scan_completed_num_files_found_evtmsg,
                    scannerFilesCount));

            return scanner.SmartScannerSettings.ScannedFiles;
        }

        /// <summary>
        /// Snapshots the units with VSS, enumerates them through the filter and sends file groups
        /// through ProcessBatch. It returns the reparse points the enumerator met, or null when
        /// cancelled. The snapshot is disposed in the finally block on every exit.
        /// </summary>
        private IReadOnlyCollection<DataUnit> ProcessBackupsetFiles(
            IBackupSession ses,
            IWindowsUserContext impersonation,
            IBackupsetFilter filter,
            IReadOnlyCollection<DataUnit> backupsetUnits,
            ICloud cloud,
            bool uploadOnlyUnique = true)
        {
            using (Operation op = this.Operation())
            {
                var vss = new VssSnapshotEverywhere(ses);

                try
                {
                    // Units are converted to snapshot paths before enumeration, so the enumerator
                    // reads from the snapshot where one exists.
                    vss.Create(backupsetUnits, impersonation, ses.SessionCancellation);

                    backupsetUnits = vss.ConvertUnits(backupsetUnits);

                    var fileEnumerator = new FileEnumerator(backupsetUnits, filter, ses.Bus);
                    // Totals are counted on a background task so batching does not wait for a full
                    // walk. Reupload sessions skip it. Setting Operation.Current lets that task
                    // log under this operation.
                    if (!ses.BackupOption.HasFlag(BackupOption.IsReupload))
                    {
                        Task.Factory.StartNew(delegate
                        {
                            Operation.Current = op;
                            CalculateTotalFilesCountAndSize(fileEnumerator);
                        });
                    }

                    var description = filter.Description();
                    if (!string.IsNullOrEmpty(description))
                    {
                        ses.Bus.Event<Info>().Raise(description);
                    }

                    var fileErrorHandler = new FileErrorHandler(ses.Bus);
                    fileErrorHandler.FileError += _fingerprintResolver.FileErrorHandlerOnFileError;

                    try
                    {
                        var batch = new BackupBatch();

                        // Each step yields up to 1000 files, with the 1 GB large-file limit and at
                        // most 5 large files per batch. Empty groups are skipped.
                        foreach (var files in fileEnumerator.NextFiles(_batchCountThreshold,
                                     _largeFileThreshold, _largeFilesPerBatchThreshold, vss, fileErrorHandler))
                        {
                            if (_cancellation.IsCanceled())
                            {
                                // A null result tells callers the pass was cancelled, so
                                // RunBackupImpl and ProcessUncUnits null-check it before merging.
                                return null;
                            }

                            if (files.Any())
                            {
                                batch.Add(files);
                                if (ProcessBatch(ses, cloud, batch, uploadOnlyUnique))
                                {
                                    batch = new BackupBatch();
                                }

                                if (_cancellation.IsCanceled())
                                {
                                    return null;
                                }
                            }
                        }

                        if (!batch.IsEmpty)
                        {
                            batch.IsLast = true;
                            ProcessBatch(ses, cloud, batch, uploadOnlyUnique);
                        }
                    }
                    finally
                    {
                        fileErrorHandler.FileError -= _fingerprintResolver.FileErrorHandlerOnFileError;
                    }

                    return fileEnumerator.ReparsePoints;
                }
                finally
                {
                    vss?.Dispose();
                }
            }
        }

        /// <summary>
        /// Adds the current items to the batch and returns true only when it uploaded. Cloud
        /// metadata removes units already known, units without a fingerprint are dropped, and the
        /// rest are checked for ransomware and copied to local backup. Once IsTimeToBackup agrees,
        /// all fingerprints accumulated so far are uploaded; otherwise only the current part is
        /// cleared and the accumulated part carries over.
        /// </summary>
        private bool ProcessBatch(
            IBackupSession ses,
            ICloud cloud,
            BackupBatch backupBatch,
            bool uploadOnlyUnique = true)
        {
            using (Operation op = this.Operation())
            {
                var fingerprintCalculator = new CloudFingerprintCalculator(cloud, _fingerprintResolver.CalcFingerprint);

                // Exclude gets the fingerprint callback, so fingerprints are computed through the
                // resolver only for units the metadata cannot rule out.
                var unknownUnits = cloud.MetaDataCloud.Exclude(backupBatch.ItemsToAnalyze, fingerprintCalculator, cloud);

                if (_ransomwareDetector != null)
                {
                    DetectRansomware(ses, unknownUnits);
                }

                var eligibleItems = unknownUnits.Where(u => u.Fingerprint != null);
                backupBatch.AddToUpload(eligibleItems);

                ProtectLocal(ses, backupBatch);

                // The decision uses the file-count threshold, the account's thread limit and the
                // batcher's packet size. An IsLast batch is the one that ProcessBackupsetFiles and
                // ProcessReparsePoints send at the end.
                if (backupBatch
                    .IsTimeToBackup(_batchCountThreshold, ses.Account.BackupThreadsLimit, ses.Batcher.PacketSize))
                {
                    fingerprintCalculator.NotifyThrottler.Reset();

                    ses.Bus.Event<Info>().Raise(Resources.FileBackupPerformer_ProcessBatch_Uploading___EventMsg);
                    cloud.Protect(backupBatch.BatchAccumulated.ToUpload.Select(item => item.Fingerprint).ToArray(),
                        uploadOnlyUnique);

                    return true;
                }

                backupBatch.ClearCurrent();

                return false;
            }
        }

        /// <summary>
        /// Copies the batch to local backup only for online sessions with local backup on, and
        /// never for reupload sessions. Units the uploader reports as locked go to the shared list
        /// for a VSS retry later.
        /// </summary>
        private void ProtectLocal(IBackupSession ses, BackupBatch batch)
        {
            if (!ses.BackupOption.HasFlag(BackupOption.IsOnlineBackup)
                || !ses.Account.IsLocalBackupOn
                || (ses is ReuploadBackupSession))
            {
                return;
            }

            ILocalBackupUploader localBackupUploader = null;

            try
            {
                localBackupUploader = _localBackupManager.CreateLocalBackupUploader(ses);

                ses.Bus.Event<Info>().Raise(Resources.FileBackupPerformer_ProcessBatch_Protecting_files_locally___);

                // Analyzed items whose path is not among the current upload fingerprints get
                // checkLock true, and the upload items get checkLock false. With a, b and c
                // analyzed and b to upload, a and c are checked and b is not.
                var reuploadToLocalBackup = batch.ItemsToAnalyze
                    .Where(it => batch.BatchCurrent.ToUpload.All(t => t.Fingerprint.Path != it.Path()))
                    .ToList();

                localBackupUploader.Protect(reuploadToLocalBackup, checkLock: true);

                localBackupUploader.Protect(
                    batch.BatchCurrent.ToUpload
                        .Where(it => reuploadToLocalBackup.All(r => r.Path() != it.Path())), checkLock: false);
            }
            finally
            {
                // Complete runs even if Protect throws, and its locked units are still collected.
                // RunBackupImpl later sends them to
                // ProcessLockedUnitsForLocalBackupSynchronization.
                if (localBackupUploader != null)
                {
                    localBackupUploader.Complete();

                    _lockedUnitsForSynchronizationOfLocalBackup.AddRange(localBackupUploader.GetLockedDataUnits());
                }
            }
        }

        /// <summary>
        /// Only warns: a flagged file raises a file warning and a general warning with its path,
        /// and stays in the batch. The log mode follows the LogDetectRansomware setting.
        /// </summary>
        private void DetectRansomware(IBackupSession ses, IReadOnlyCollection<DataUnit> unknownUnits)
        {
            this.Operation(nameof(DetectRansomware), () =>
            {
                foreach (var unknownUnit in unknownUnits)
                {
                    if (_ransomwareDetector.IsRansomware(unknownUnit))
                    {
                        ses.Bus.Event<FileWarning>().Raise(Args.FileFailed(unknownUnit, Resources.FileBackupPerformer_The_file_ransomware_evtmsg));
                        ses.Bus.Event<Warn>().Raise(Resources.FileBackupPerformer_The_file_ransomware_evtmsg + " - " + unknownUnit.Path());
                    }
                }
            }, unknownUnits.Count, Context.I.LogManager.LogSettings.LogDetectRansomware ? ReportLogModes.Normal : ReportLogModes.NoToData);
        }

        /// <summary>
        /// Runs on the background task from ProcessBackupsetFiles. It walks the enumerator for
        /// totals and adds counted and failed files to the statistics. Once _statisticsClosed is
        /// set, the totals are only logged as the item count.
        /// </summary>
        private void CalculateTotalFilesCountAndSize(FileEnumerator enumerator)
        {
            using (Operation op = this.Operation())
            {
                var feh = new FileErrorHandler(Session.Bus);
                feh.FileError += _fingerprintResolver.FileErrorHandlerOnFileError;

                enumerator.CalculateTotal(feh);

                feh.FileError -= _fingerprintResolver.FileErrorHandlerOnFileError;

                try
                {
                    LocalizationManager.SetAppCultureToCurrentThread();

                    // The check and the update are not atomic. The flag only keeps totals that
                    // arrive after the final summary from being added.
                    if (!_statisticsClosed)
                    {
                        Session.Statistics.BackupsetFilesCount += enumerator.TotalCount + enumerator.TotalFailedCount;
                        Session.Statistics.BackupsetFilesSize += enumerator.TotalSize;
                        Session.Bus.Event<BackupSummaryEvent>().Raise(Session.GetSummary());
                    }
                }
                catch (Exception exception)
                {
                    op.Error(exception);
                }

                op.ItemsCount = enumerator.TotalCount + enumerator.TotalFailedCount;
            }
        }

        /// <summary>
        /// Treats the session as cancelled once the end time is reached or the user cancels. Both
        /// flags are read on each call, so there is no reset.
        /// </summary>
        private class FileBackupCancellation : ICancellation
        {
            private readonly FileBackupPerformer _performer;
            private readonly IBackupSession _ses;

            public FileBackupCancellation(FileBackupPerformer performer, IBackupSession ses)
            {
                _performer = performer;
                _ses = ses;
            }

            public bool IsCanceled()
            {
                return _performer._endTimeReached || _ses.IsUserCanceled;
            }

            public void ThrowIfCancellationRequested()
            {
                if (IsCanceled())
                {
                    throw new OperationCanceledException();
                }
            }
        }
    }
}
