/*
 * Runs one file and folder backup session from start to finish. Preparation syncs files the server
 * asks to re-upload and loads ransomware settings. Remote, image-stream and backup policies are
 * applied, and the data units to protect are loaded and split into non-UNC units and UNC units.
 * Each group goes through a filtering phase that enumerates files, computes fingerprints in
 * batches and hands new ones to an ICloud uploader. Locked files are then retried from VSS copies,
 * local copies are made and retention policy and cache cleanup run. End-time and user cancellation
 * share one LocalCancellation, and the lockedDataUnits list and summarized flag carry state
 * between phases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Alphaleonis.Win32.Filesystem;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Extensions;
using VALSAFEN.Client.Core.Ransomware;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
using VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService;
using VALSAFEN.Contracts.Pelnotia;
using VALSAFEN.Contracts.Pelnotia.ImageStream;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedContext;
using VALSAFEN.SharedContext.Logging;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.BackupsetFilter;
using DorbeVex.Client.Library.Core.Caching;
using DorbeVex.Client.Library.Core.Enumerators;
using DorbeVex.Client.Library.Core.FileFolderPolicy;
using DorbeVex.Client.Library.Core.FileSet;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Core.ImagestreamPolicy;
using DorbeVex.Client.Library.Core.LocalBackup;
using DorbeVex.Client.Library.Core.LocalBackup.Impl;
using DorbeVex.Client.Library.Core.PolicyAppliers;
using DorbeVex.Client.Library.Core.SmartScanner;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Client.Library.Events;
using DorbeVex.Client.Library.Events.FileFolder;
using DorbeVex.Client.Library.Events.Notifications;
using DorbeVex.Client.Library.Repositories;
using DorbeVex.Common;
using DorbeVex.Common.Events;
using DorbeVex.ObraLio.BackupPerforming;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.ObraLio.ExternalLibrary;
using BackupPolicyRepository = DorbeVex.Client.Library.Repositories.BackupPolicyRepository;
using BackupsetRepository = DorbeVex.Client.Library.Repositories.BackupsetRepository;
using Path = Alphaleonis.Win32.Filesystem.Path;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.ObraLio.FileFolder
{
    /// <summary>
    /// Binds one IBackupSession in its constructor, together with that session's end-time timer,
    /// cancellation and local backup manager. RunBackup runs the session and disposes the timer
    /// when it finishes.
    /// </summary>
    public class FileBackupPerformer : Logged<FileBackupPerformer>, IBackupPerformer
    {
        /// <summary>
        /// Read only in the ransomware-recovery branches of RunBackupInternal. There it supplies
        /// the units to back up and the source for BackupPolicyFilter.Create.
        /// </summary>
        private readonly DorbeVex.Client.Library.Repositories.IBackupPolicyRepository backupPolicyRepository;

        #region Constructors

        public FileBackupPerformer(
            DorbeVex.Client.Library.IBackupSession session,
            ICrossHostContext crossHostContext,
            DorbeVex.Client.Library.Repositories.IBackupPolicyRepository backupPolicyRepository,
            ExternalLibraryManager externalLib)
        {
            // Shared by every batch in the run. Its CalcFingerprint feeds each
            // CloudFingerprintCalculator, and its FileErrorHandlerOnFileError is subscribed to
            // every FileErrorHandler created here. The units it collects in LockedUnits are
            // retried from VSS copies after filtering ends.
            fingerprintResolver = new FingerprintResolver(
                crossHostContext, externalLib, ApplicationSettings.AlwaysProcessAsLockedExtensions);

            this.session = Guard.AgainstNull(session, nameof(session));

            // An EndTime of DateTime.MinValue means no end time, so no timer is created. If
            // EndTimeLeft returns TimeSpan.Zero, cancellation is flagged at once. Otherwise a
            // Timer with period zero fires OnEndTimeReached a single time after the remaining
            // interval. The session field is assigned first because OnEndTimeReached raises an
            // event on Session.Bus.
            if (session.EndTime != DateTime.MinValue)
            {
                var dt = session.EndTimeLeft(DateTime.Now);

                if (dt == TimeSpan.Zero)
                {
                    OnEndTimeReached();
                }
                else
                {
                    endTimer = new Timer(EndTimerCallback, null, dt, TimeSpan.Zero);
                }
            }

            // Created after the end-time check. OnEndTimeReached only sets cancelRequested, and
            // this object reads that field whenever it is asked.
            cancellation = new LocalCancellation(this, session);
            localBackupManager = new LocalBackupManager(session.Account);
            this.backupPolicyRepository = backupPolicyRepository;
        }

        #endregion Constructors

        private readonly IBackupsetRepository backupsetRepository = new BackupsetRepository();
        private readonly IImageStreamRepository imagestreamRepository = new ImageStreamRepository();

        /// <summary>
        /// Collects units that the local backup uploader reports as locked in SaveToLocalBackup.
        /// PrepareBackup resets it, and RunBackupInternal resets it again after the VSS phase.
        /// Units in it that the fingerprint resolver did not also flag are copied locally through
        /// VSS.
        /// </summary>
        private System.Collections.Generic.List<DataUnit> lockedDataUnits = new System.Collections.Generic.List<DataUnit>();
        private readonly MidaBexFileFilter midaBexFileFilter = new MidaBexFileFilter();

        /// <summary>
        /// Limits for WarmupCloudCache: each enumerated list holds at most 500 files or 1 GB,
        /// produced with 5 handlers.
        /// </summary>
        private readonly int fileListCountMax = 500;
        private readonly long fileListSizeMaxBytes = 1.GB();
        private readonly int fileListHandlersCount = 5;

        /// <summary>
        /// Limits for ExecuteFiltering. batchCountMax is also the count threshold passed to
        /// BackupBatch.IsTimeToBackup in ExecuteBatchUpload.
        /// </summary>
        private readonly int batchCountMax = 1000;
        private readonly long batchSizeMaxBytes = 1.GB();
        private readonly int batchHandlersCount = 5;

        /// <summary>
        /// Set only by OnEndTimeReached, which may run on the timer's thread. LocalCancellation
        /// reads it together with the session's user-cancel flag.
        /// </summary>
        private bool cancelRequested;
        private Timer endTimer;

        private readonly LocalCancellation cancellation;
        /// <summary>
        /// Stays null until PrepareBackup reaches ProduceAndRaiseRansomwareInspectionResult.
        /// Batches uploaded earlier, during SyncWithCloud, therefore skip ransomware marking.
        /// </summary>
        private IRansomwareDetector ransomwareDetector;
        /// <summary>
        /// Volatile because CalculateTotalFilesCount reads it on a background task. Once
        /// RunBackupInternal raises the final summary and sets it, totals that arrive late are no
        /// longer added to the statistics.
        /// </summary>
        private volatile bool summarized;
        private readonly ILocalBackupManager localBackupManager;
        /// <summary>
        /// True when RequestAndApplyRemotePolicy returns non-null. GetScannerBackupset passes its
        /// negation into the scanner settings load.
        /// </summary>
        private bool isHashEqualPreviousPolicy;

        private readonly FingerprintResolver fingerprintResolver;

        private readonly IBackupSession session;
        public IBackupSession Session => session;

        #region Methods

        /// <summary>
        /// Запускает процесс бэкапа
        /// </summary>
        public void RunBackup()
        {
            // Any failure is logged on the current operation, if there is one, and rethrown
            // unchanged to the caller.
            try
            {
                RunBackupInternal();
            }
            catch (Exception x)
            {
                Operation.Current?.Error(x, x.Message);
                throw;
            }
        }

        private void RunBackupInternal()
        {
            using (var operation = this.Operation(Operation.BackupRun))
            {
                // PrepareBackup returns false when the session's BackupOption is None. A cancel
                // during preparation also ends the run here, before any policy is applied.
                if (!PrepareBackup(out var backupOption) || cancellation.IsCanceled())
                    return;

                var filePolicyApplier = new FileFolderRemotePolicyApplier(Session);
                var imageStreamApplier = new ImageStreamScheduleApplier(Session);
                var policiesApplier = new BackupPoliciesApplier(Session);


                // One impersonation context serves the whole run. File-system work is wrapped in
                // Logon/Logout pairs so it runs as the session's OS user, while policy and server
                // calls run outside those pairs.
                var ioImpersonation = WindowsUserContext.GetMultipleImpersonationContext(Session.CurrentOSUser, Session.CallingProcessName);
                try
                {
                    // The SID and personal folders are read while impersonating, so the remote
                    // policy request describes the session's user rather than the service account.
                    if (!Session.IgnorePolicy)
                    {
                        var user = new OsUserInfo();
                        try
                        {
                            ioImpersonation.Logon();
                            FillOsUserInfo(user);
                        }
                        finally
                        {
                            ioImpersonation.Logout();
                        }

                        isHashEqualPreviousPolicy = filePolicyApplier.RequestAndApplyRemotePolicy(user) != null;
                    }

                    // When the impersonated user is not in the administrators group, the image
                    // stream policy is applied under the local system account name instead of the
                    // session user.
                    var domainUserName = Session.CurrentOSUser;
                    try
                    {
                        ioImpersonation.Logon();
                        if (!WindowsUserContext.AmIInAdminGroup())
                        {
                            domainUserName = WindowsUserContext.LocalSystemCredentials.DomainAndLogin;
                        }
                    }
                    finally
                    {
                        ioImpersonation.Logout();
                    }

                    imageStreamApplier.ApplyPolicy(Session.ImageStreamSettings, domainUserName);
                    policiesApplier.RequestAndApply();


                    // Инициализация дерева/кеша бэкапа
                    ICache backupTree = Cache.Load(DB.Config(),
                        new CacheParams(Session.Account, Session.NetworkManager)
                        {
                            FingerprintCalculator = Session.FingerprintCalculator,
                            EventBus = Session.Bus,
                            UserCancellation = Session.UserCancellation
                        });
                    // This uploader is built over the loaded cache. The image-file branch below
                    // disposes it and builds another over an empty cache.
                    var uploader = CreateUploader(backupTree, Session);

                    Fileset backupset = null;

                    IEnumerable<DataUnit> dataForFilter;
                    // The flags are tested in order, so a run with both ImageFile and
                    // RansomwareRecovery set takes the image-file source. Only the last branch
                    // fills backupset, whose exclusions the online filter uses later.
                    if ((backupOption & BackupOption.ImageFile) == BackupOption.ImageFile)
                    {
                        dataForFilter = imagestreamRepository.Load(Session.Account, Session.ImageStreamSettings, Session.Id);
                    }
                    else if ((backupOption & BackupOption.RansomwareRecovery) == BackupOption.RansomwareRecovery)
                    {
                        dataForFilter = backupPolicyRepository.LoadUnits();
                    }
                    else
                    {
                        dataForFilter = backupsetRepository.LoadUnits(Session.Account.Login, backupOption, out backupset).ToList();
                    }

                    var uniqueDataUnits = new System.Collections.Generic.List<DataUnit>(dataForFilter);

                    // UNC units are those whose own path is UNC plus those the network manager
                    // reports through GetUncMappedUnits. All of them are handled separately in
                    // ProcessUncUnits.
                    var uncDataUnits = new System.Collections.Generic.List<DataUnit>();
                    uncDataUnits.AddRange(uniqueDataUnits.Where(e => e.Path().IsUnc()));
                    uncDataUnits.AddRange(Session.NetworkManager.GetUncMappedUnits(uniqueDataUnits));

                    // Impersonation is needed here because both the temp-folder cleanup and the
                    // Exists checks touch the file system as the user. calculatedLockedUnits ends
                    // up holding every non-UNC unit that exists.
                    ioImpersonation.Logon();
                    VssFilesCopy.CleanupOldVssCopies(Session.Account.Settings.FolderTemp);

                    var exceptUnc = uniqueDataUnits.Except(uncDataUnits);
                    var calculatedLockedUnits = exceptUnc.Where(i => i.Exists()).ToList();

                    ioImpersonation.Logout();

                    // What remains are non-UNC units that do not exist. Of these, only the ones
                    // whose path is not local are passed to backupTree.Keep with true.
                    var setAllToUpload = uniqueDataUnits.Except(uncDataUnits).Except(calculatedLockedUnits);
                    foreach (var du in setAllToUpload)
                    {
                        if (!du.Path().IsLocal())
                        {
                            backupTree.Keep(du, true);
                        }
                    }

                    // appleImageStreamPolicy is set only in the image-file branch. backupsetFilter
                    // is assigned inside phaseAction each time it runs, so WarmupCloudCache later
                    // receives the filter from the last phase call.
                    Action<IEnumerable<DataUnit>> appleImageStreamPolicy = null;
                    IBackupsetFilter backupsetFilter = null;

                    Func<IReadOnlyCollection<DataUnit>, IReadOnlyCollection<DataUnit>> phaseAction;
                    if ((backupOption & BackupOption.ImageFile) == BackupOption.ImageFile)
                    {
                        //Обработка для IMAGE_FILE
                        var includeOst = Session.Account.Settings.BackupOstFiles;

                        //Создаем пустой кеш, чтоб новый upload был в кеше и в облаке
                        backupTree = Cache.Empty;
                        uploader?.Dispose();
                        uploader = CreateUploader(backupTree, Session);

                        // The first ImageStreamFolderUnit in the input decides the day window. For
                        // example, UseBackupWithinDays true and BackupWithinDays 30 gives a filter
                        // limited to 30 days, while false gives null. With no such unit, only the
                        // OST setting is passed.
                        phaseAction = datasForFilter =>
                        {
                            var imageStreamUnit = datasForFilter.OfType<ImageStreamFolderUnit>().FirstOrDefault();
                            if (imageStreamUnit != null)
                            {
                                backupsetFilter = new AdvancedFolderBackupFilter(
                                    imageStreamUnit.UseBackupWithinDays ? imageStreamUnit.BackupWithinDays : (int?)null,
                                    includeOst);
                            }
                            else
                            {
                                backupsetFilter = new AdvancedFolderBackupFilter(includeOst);
                            }

                            return ExecuteFiltering(Session, backupsetFilter, datasForFilter, uploader, true);
                        };

                        void TryToApply(IEnumerable<DataUnit> data)
                        {
                            if (cancellation.IsCanceled())
                                return; // Given the long running nature of the backup process the code needs to account for cancellation

                            ImageStreamPolicyApplier.Apply(Session, Session.ProtectRepository, data);
                        }

                        // This runs after uploads finish, and only for image-file runs.
                        appleImageStreamPolicy = TryToApply;
                    }
                    else if ((backupOption & BackupOption.RansomwareRecovery) == BackupOption.RansomwareRecovery)
                    {
                        // The policy filter is rebuilt from the repository each time the phase
                        // runs, once for non-UNC units and once for each UNC connection.
                        phaseAction = loadedFiles =>
                        {
                            backupsetFilter = BackupPolicyFilter.Create(backupPolicyRepository);
                            return ExecuteFiltering(Session, backupsetFilter, loadedFiles, uploader, true);
                        };
                    }
                    else
                    {
                        //Обработка для файлов
                        if ((backupOption & BackupOption.OnlineBackup) == BackupOption.OnlineBackup && (backupOption & BackupOption.LocalBackup) != BackupOption.LocalBackup)
                        {
                            try
                            {
                                ioImpersonation.Logon();
                                var scannerBackupset = GetScannerBackupset(calculatedLockedUnits);
                                calculatedLockedUnits.AddRange(scannerBackupset);
                            }
                            finally
                            {
                                ioImpersonation.Logout();
                            }
                        }

                        // backupset is non-null only when units came from the backupset
                        // repository. The null-conditional call otherwise passes null exclusions.
                        phaseAction =
                            loadedFiles =>
                            {
                                backupsetFilter = new OnlineBackupFilter(Session.Account.Settings, backupset?.GetExclusions());
                                return ExecuteFiltering(Session, backupsetFilter, loadedFiles, uploader, true);
                            };
                    }

                    if (operation.IsDebugEnabled)
                    {
                        var allPaths = string.Join("\n", uniqueDataUnits.Select(e => e.Path()));
                        operation.Debug("All data paths for Backup:\n" + allPaths + "\n");
                    }

                    #region logon

                    // backupTree is disposed when the using block ends. The phase runs first on
                    // the non-UNC units and then on each UNC connection group. Each call returns
                    // the reparse points its enumerator found, or null when cancelled; those are
                    // enumerated afterwards by WarmupCloudCache.
                    ioImpersonation.Logon();
                    try
                    {
                        using (backupTree)
                        {
                            var sourceData = new List<DataUnit>();
                            var datasForFilter = phaseAction(calculatedLockedUnits);
                            var remoteData = ProcessUncUnits(uploader, uncDataUnits, phaseAction);

                            if (datasForFilter != null)
                            {
                                sourceData.AddRange(datasForFilter);
                            }

                            if (remoteData != null)
                            {
                                sourceData.AddRange(remoteData);
                            }

                            if (sourceData.Count > 0)
                            {
                                WarmupCloudCache(uploader, sourceData, backupsetFilter, Session);
                            }

                            // Units the fingerprint resolver could not read directly during
                            // filtering are re-read from VSS copies by ProcessBatchVss.
                            var vssLockedUnits = fingerprintResolver.LockedUnits;
                            if (vssLockedUnits.Any())
                            {
                                operation.Operation("ProcessLockedFiles", () => ProcessPhaseVss(vssLockedUnits, ioImpersonation, uploader, ProcessBatchVss));
                            }

                            // Keeps the locally-locked units that the VSS upload phase did not
                            // already cover. The list is reset before LocalBackupProcess, so
                            // entries from this run are not carried into a later pass.
                            var wasUploaded = lockedDataUnits.Where(e => !vssLockedUnits.Contains(e)).ToArray();

                            lockedDataUnits = new System.Collections.Generic.List<DataUnit>();

                            if ((backupOption & BackupOption.OnlineBackup) == BackupOption.OnlineBackup && wasUploaded.Any())
                            {
                                operation.Operation("LocalBackup", () => ProcessPhaseVss(wasUploaded, ioImpersonation, uploader, LocalBackupProcess));
                            }

                            // Pending uploads must finish before ProcessLockedFiles reads the
                            // uploader's locked-unit list. Otherwise units that fail late would be
                            // missed.
                            uploader.WaitForPendingUploads();

                            operation.Operation("SynchronizeUploader", () => ProcessLockedFiles(uploader, ioImpersonation));

                            if (appleImageStreamPolicy != null)
                            {
                                operation.Info("Apply image stream policy ... ");
                                // The policy receives both the non-UNC units and the UNC units,
                                // after all uploads and locked-file handling are done.
                                appleImageStreamPolicy(calculatedLockedUnits.Concat(uncDataUnits));
                            }
                        }

                        // The summary is raised after the cache scope closes. Setting summarized
                        // afterwards stops the background total-count task from adding to
                        // statistics that have already been reported.
                        Session.Bus.Event<BackupSummaryEvent>().Raise(Session.GetSummary());

                        summarized = true;

                        // A cancel skips the retention policy and cache cleanup, but the finally
                        // block below still releases connections, the timer and the uploader.
                        if (cancellation.IsCanceled())
                            return;

                        // Ransomware recovery applies the remove-deleted retention policy. Online
                        // runs apply the local folder policy, which receives the cancellation so
                        // it can stop early.
                        if ((backupOption & BackupOption.RansomwareRecovery) == BackupOption.RansomwareRecovery)
                        {
                            var policy = new FileFolderRetentionPolicy(Session, imagestreamRepository);
                            policy.ApplyRemoveDeletedPolicy(Session.BackupPolicy);
                        }
                        else if ((backupOption & BackupOption.OnlineBackup) == BackupOption.OnlineBackup)
                        {
                            FileFolderLocalPolicyApplier.ApplyPolicy(Session, imagestreamRepository, backupsetRepository, backupTree, cancellation);
                        }

                        if (cancellation.IsCanceled())
                            return;

                        Session.Bus.Event<Info>().Raise(Resources.ClearingCache);
                        backupTree.Cleanup();
                        Session.Bus.Event<Info>().Raise(Resources.CacheCleared);
                    }
                    finally
                    {
                        // Cleanup order: network connections are dropped while still impersonated,
                        // the timer is disposed so OnEndTimeReached cannot fire after the run, the
                        // remote policy hash is saved, and the current uploader is disposed.
                        Session.NetworkManager.DropAllNetworkConnections();
                        ioImpersonation.Logout();

                        endTimer?.Dispose();
                        endTimer = null;

                        filePolicyApplier.SaveHashOfRemotePolicy();

                        uploader.Dispose();
                    }

                    #endregion logon
                }
                finally
                {
                    ioImpersonation?.Dispose();
                }
            }
        }

        /// <summary>
        /// When the process runs as neither LocalSystem nor NetworkService, the current Windows
        /// identity and its personal folders are used directly. Otherwise the stored OsUserInfo is
        /// loaded from the database. A null result leaves the fields unset, and any exception is
        /// only logged, so the policy request still proceeds.
        /// </summary>
        private void FillOsUserInfo(OsUserInfo user)
        {
            if (!WindowsUserContext.AmILocalSystem() && !WindowsUserContext.AmINetworkService())
            {
                user.Sid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value;
                user.PersonalFolders = FolderHelper.GetPersonalFolders();
                return;
            }

            try
            {
                OsUserInfo osUser = new OsUserRepository(DB.Config()).Load();
                if (osUser != null)
                {
                    user.Sid = osUser.Sid;
                    user.PersonalFolders = osUser.PersonalFolders;
                }
            }
            catch (Exception x)
            {
                Log.Error(x);
            }
        }

        /// <summary>
        /// The list is cleared right after it is read, so a later call never handles the same units
        /// twice. For image stream backups outside a reupload session, locked files are only
        /// reported. With VSS disabled every file fails. With VSS enabled only MidaBex temp
        /// files are reported, and the others get no event here.
        /// </summary>
        private void ProcessLockedFiles(ICloud cloud, IWindowsUserContext ioImpersonation)
        {
            var locked = cloud.GetLockedDataUnits();
            cloud.ClearLockedDataUnits();
            if (locked.Any())
            {
                    if (!(Session is ReuploadBackupSession) && Session.BackupType.HasAll(BackupType.Imagestream))
                    {
                        foreach (var dataUnit in locked)
                        {
                            if (!ApplicationSettings.EnableVssForImageStream)
                            {
                                var message = Resources.LockedFileBackupNotSupportedException_ForImagestream_Locked_files_backup_for_Advanced_Folder_Backup_is_not_supported_;
                                Session.Bus.Event<FileFailed>().Raise(Args.FileFailed(dataUnit, message));

                            }
                            else if (midaBexFileFilter.IsMidaBexTemp(dataUnit))
                            {
                                Session.Bus.Event<FileFailed>().Raise(Args.FileFailed(dataUnit, Resources.LockedFileBackupNotSupportedException_ForImagestream_SPTemp_Locked_backup_for_MidaBex_temp_files_is_not_supported_));
                            }
                        }
                    }
                    else
                    {
                        // Reupload sessions and sessions that are not image stream retry locked
                        // units from VSS copies. They then wait so those uploads finish before the
                        // caller continues.
                        ProcessPhaseVss(locked, ioImpersonation, cloud, ProcessBatchVss);
                        cloud.WaitForPendingUploads();
                    }
            }
        }

        /// <summary>
        /// Empty input returns before any logging or impersonation change. Otherwise impersonation
        /// is logged out so actionPhase runs under the process's own identity, and it is logged on
        /// again afterwards. Callers must therefore enter with impersonation logged on.
        /// </summary>
        private void ProcessPhaseVss(
            IReadOnlyCollection<DataUnit> lockedUnits,
            IWindowsUserContext ioImpersonation,
            ICloud cloud,
            Action<IReadOnlyCollection<DataUnit>, ICloud, string> actionPhase)
        {

            if (!lockedUnits.Any())
            {
                return;
            }

            var dir = Session.Account.Settings.FolderTemp;

            Operation.Current?.Info("Locked units:{0}", lockedUnits.Count);
            Operation.Current?.Debug("Create VSS copy in:{0}", dir);

            ioImpersonation.Logout();

            Session.Bus.Event<Info>().Raise(Resources.ProcessingLockedFiles);

            try
            {
                // IsViaVss stays true only while actionPhase runs. The finally block resets it
                // even if the phase throws, so later fingerprinting reads files normally.
                fingerprintResolver.IsViaVss = true;
                actionPhase(lockedUnits, cloud, dir);
            }
            finally
            {
                fingerprintResolver.IsViaVss = false;
            }

            ioImpersonation.Logon();
        }

        /// <summary>
        /// Steps, in order: read the option, reset lockedDataUnits, stop on None, raise the initial
        /// summary, refresh the encryption key, sync re-uploads with the cloud, check cancel, then
        /// load ransomware settings. Because the detector is created last, batches uploaded during
        /// SyncWithCloud are not checked for ransomware.
        /// </summary>
        private bool PrepareBackup(out BackupOption backupOption)
        {
            using (var operation = this.Operation(Operation.BackupPrepare))
            {
                backupOption = Session.BackupOption;
                lockedDataUnits = new System.Collections.Generic.List<DataUnit>();

                operation.Info("BackupOption:{0}", backupOption);
                // The second placeholder is added to the format only when throttling is enabled.
                // The speed is therefore logged only in that case.
                operation.Debug("Speed Throttling {0}" + (Session.Throttler.Settings.SpeedThrottlingEnabled ? " KB/s:\t{1}" : string.Empty), Session.Throttler.Settings.SpeedThrottlingEnabled, Session.Throttler.Settings.SpeedThrottlingKbPerSecond);

                if (backupOption == BackupOption.None)
                {
                    operation.Info("Nothing to backup, exit");
                    return false;
                }

                Session.Bus.Event<BackupSummaryEvent>().Raise(new BackupSummary()
                {
                    AccountName = Session.Account.Login,
                    BackupType = Session.BackupType,
                    BackupTypeDescription = BackupOptionDescription.Get(Session.BackupOption),
                    StartTime = Session.StartTime,
                    EndTime = Session.EndTime
                });

                // Fetches the account's encryption key inside its own operation, reported with a
                // footer, before any upload starts.
                operation.Operation("PrepareBackup_encKeyRefresh", () => Session.Account.GetEncKey(), 0, ReportLogModes.LogReportFooter);

                SyncWithCloud();

                if (cancellation.IsCanceled()) return false;
                ProduceAndRaiseRansomwareInspectionResult();

                return true;
            }
        }

        /// <summary>
        /// The metadata cloud wraps the given cache and the factory builds the uploader around it.
        /// Each caller owns the result and disposes it.
        /// </summary>
        private ICloud CreateUploader(ICache cache, IBackupSession session)
        {
            var metadataCloud = new MetaDataCloud(session, cache, cancellation);
            return CloudFactories.Create(session, metadataCloud, cancellation);
        }

        /// <summary>
        /// Settings come from the server using callbacks for the current auth token and for
        /// refreshing account information. An exception here propagates through PrepareBackup to
        /// RunBackup.
        /// </summary>
        private void ProduceAndRaiseRansomwareInspectionResult()
        {
            using (this.Operation(Operation.RansomwareInspection))
            {
                var settings = new InfiniscaleServer(Session.Account.Credentials)
                    .GetRansomwareSettings(() => Global.Account.AuthToken, () => Global.Account.RefreshInformation(false));

                ransomwareDetector = new RansomwareDetector(settings);
            }
        }

        /// <summary>
        /// Enumerates the reparse points returned by the filtering phases. Their counts and sizes
        /// are added to statistics here, because ExecuteFiltering leaves counting to its background
        /// task. Batches are uploaded with keepWarmup true. A cancel returns without flushing the
        /// pending batch.
        /// </summary>
        private void WarmupCloudCache(ICloud cloud, List<DataUnit> itemsToUpload, IBackupsetFilter backupsetFilter, IBackupSession session)
        {
            if (itemsToUpload.Count == 0)
            {
                return;
            }

            var enumerator = new ReparsePointEnumerator(itemsToUpload, backupsetFilter, session.NetworkManager, session.Bus);
            var failHandler = new FileErrorHandler(session.Bus);
            failHandler.FileError += fingerprintResolver.FileErrorHandlerOnFileError;
            try
            {
                BackupBatch batch = new BackupBatch();
                foreach (var ids in enumerator.NextFiles(fileListCountMax, fileListSizeMaxBytes, fileListHandlersCount, failHandler))
                {
                    if (cancellation.IsCanceled())
                    {
                        return;
                    }

                    session.Statistics.BackupsetFilesCount += ids.Count;
                    session.Statistics.BackupsetFilesSize += ids.Sum(id => id.Size);

                    batch.Add(ids);

                    // ExecuteBatchUpload returns true only after it has sent the accumulated
                    // batch. Otherwise the same batch keeps accumulating across the following
                    // lists.
                    if (ExecuteBatchUpload(session, cloud, batch, keepWarmup: true))
                    {
                        batch = new BackupBatch();
                    }

                    if (cancellation.IsCanceled())
                    {
                        return;
                    }
                }

                // The final partial batch is marked IsLast so that IsTimeToBackup can send it even
                // when it is below the limits.
                if (!batch.IsEmpty)
                {
                    batch.IsLast = true;
                    ExecuteBatchUpload(session, cloud, batch, keepWarmup: true);
                }
            }
            finally
            {
                failHandler.FileError -= fingerprintResolver.FileErrorHandlerOnFileError;
            }

        }

        /// <summary>
        /// Runs only when the account has local backup on. Local units are copied through VSS. If
        /// creating the copy fails, every input unit, including non-local ones, is reported as
        /// failed. Copies marked ReuploadFile are left out, and the rest are protected locally with
        /// false as the second argument.
        /// </summary>
        private void LocalBackupProcess(IReadOnlyCollection<DataUnit> wasUploadedToServer, ICloud cloud, string tempFolder)
        {
            using (var op = this.Operation(Operation.LocalBackup))
            {
                if (!Session.Account.IsLocalBackupOn)
                {
                    return;
                }
                op.Info("Start");

                var locals = wasUploadedToServer.Where(id => id.Path().IsLocal()).ToArray();
                VssFilesCopy vssFilesCopy;
                try
                {
                    vssFilesCopy = VssFilesCopy.Create(locals, tempFolder, Session.SessionCancellation);
                }
                catch (Exception xLocalCopy)
                {
                    op.Error(xLocalCopy);
                    foreach (var du in wasUploadedToServer)
                    {
                        Session.Bus.Event<FileFailed>().Raise(Args.FileFailed(du, Resources.FileBackupPerformer_ProcessLockedUnits_Cannot_create_a_VSS_copy));
                    }
                    return;
                }

                using (vssFilesCopy)
                {
                    foreach (var lo in vssFilesCopy.Fails)
                    {
                        op.Error(lo.Value, lo.Key.Path());
                        Session.Bus.Event<FileFailed>().Raise(Args.FileFailed(lo.Key, lo.Value.Message));
                    }

                    // ReuploadFile units come from the server's re-upload list. Only the other
                    // copies are protected locally.
                    var copies = vssFilesCopy.Copies.Where(on => on.BackupOption != BackupOption.ReuploadFile).ToArray();
                    if (copies.Any())
                    {
                        Session.Bus.Event<Info>().Raise(Resources.FileBackupPerformer_ProcessBatch_Protecting_files_locally___);
                        ILocalBackupUploader localBackupUploader = localBackupManager.CreateLocalBackupUploader(Session);
                        localBackupUploader.Protect(copies, false);
                        localBackupUploader.Complete();
                    }
                }
            }
        }
        /// <summary>
        /// Only local units can be copied. Copies not marked ReuploadFile are sent as a single last
        /// batch. ReuploadFile copies go through ExecuteBatchLoop with a fresh cache and uploader.
        /// Non-local input units are reported as failed at the end, even when the copy step
        /// succeeds.
        /// </summary>
        private void ProcessBatchVss(IReadOnlyCollection<DataUnit> data, ICloud cloud, string tempFolder)
        {
            using (var operation = this.Operation(Operation.ProcessBatchVss, data.Count))
            {
                var locals = data.Where(id => id.Path().IsLocal()).ToArray();
                VssFilesCopy vssFilesCopy;
                try
                {
                    vssFilesCopy = VssFilesCopy.Create(locals, tempFolder, Session.SessionCancellation);
                }
                catch (Exception xLocalCopy)
                {
                    operation.Error(xLocalCopy);
                    foreach (var du in data)
                    {
                        Session.Bus.Event<FileFailed>().Raise(Args.FileFailed(du, Resources.FileBackupPerformer_ProcessLockedUnits_Cannot_create_a_VSS_copy));
                    }
                    return;

                }

                using (vssFilesCopy)
                {
                    foreach (var lo in vssFilesCopy.Fails)
                    {
                        operation.Error(lo.Value, lo.Key.Path());
                        Session.Bus.Event<FileFailed>().Raise(Args.FileFailed(lo.Key, lo.Value.Message));
                    }

                    // Produces at most two entries: key false for ordinary copies and key true for
                    // ReuploadFile copies, so either key may be missing.
                    var dictPackets = vssFilesCopy.Copies.GroupBy(e => e.BackupOption == BackupOption.ReuploadFile).ToDictionary(
                        sb => sb.Key,
                        sb => sb.ToList());

                    if (dictPackets.ContainsKey(false))
                    {
                        var batch = new BackupBatch
                        {
                            IsLast = true
                        };
                        batch.Add(dictPackets[false]);
                        ExecuteBatchUpload(Session, cloud, batch, true);
                    }

                    if (dictPackets.ContainsKey(true))
                    {
                        // ExecuteBatchLoop first runs with an empty list, so it only calls
                        // getPacket. The first call returns the ReuploadFile copies, which are
                        // then processed. The second call returns an empty list, which ends the
                        // loop after one real packet.
                        bool done = false;
                        ExecuteBatchLoop(() =>
                            {
                                if (!done)
                                {
                                    done = true;
                                    return dictPackets[true];
                                }

                                return new List<DataUnit>();
                            });
                    }

                    foreach (var id in data.Except(locals))
                    {
                        Session.Bus.Event<FileFailed>().Raise(Args.FileFailed(id, Resources.FileBackupPerformer_ProcessLockedUnits_Cannot_backup_locked_files_from_not_local_drives_evtmsg));
                    }
                }
            }
        }

        /// <summary>
        /// fileId is captured and updated through the out argument, so each request resumes after
        /// the highest id seen so far. For example, if the first call with 0 returns ids 12 and 40,
        /// the next call asks from 40. The loop ends when an empty list comes back.
        /// </summary>
        private void SyncWithCloud()
        {
            Session.Bus.Event<Info>().Raise(Resources.SyncingWithCloud);
            var fileId = 0L;
            ExecuteBatchLoop(() => ReuploadFilesInLoop(fileId, out fileId));
            Session.Bus.Event<Info>().Raise(Resources.SyncingWithCloudComplete);
        }

        /// <summary>
        /// The work runs in a separate ReuploadBackupSession built on a new EventBus around the
        /// current session. Each non-empty packet gets its own ReuploadFileCache and uploader, is
        /// filtered with ReuploadFilter and keepWarmup false, and then the cache is cleaned. Cancel
        /// is checked between packets.
        /// </summary>
        private void ExecuteBatchLoop(Func<List<DataUnit>> getPacket)
        {
            using (var operation = this.Operation("DL-3167 Reupload items to upload:"))
            using (var session = new ReuploadBackupSession(new EventBus(null), Session))
            {
                List<DataUnit> dataUnitsReupload = new List<DataUnit>();
                do
                {
                    if (dataUnitsReupload.Count > 0)
                    {
                        var ct = ReuploadFileCache.New(session, DB.Config());

                        operation.Operation("Process sync batch.", () =>
                        {
                            using (var ext = CreateUploader(ct, session))
                            {
                                var fltrReupload = new ReuploadFilter();
                                ExecuteFiltering(session, fltrReupload, dataUnitsReupload, ext, false);
                            }
                        }, dataUnitsReupload.Count);

                        ct.Cleanup();
                    }

                    if (cancellation.IsCanceled())
                    {
                        return;
                    }

                    dataUnitsReupload = getPacket();
                } while (dataUnitsReupload.Count > 0);
            }
        }

        /// <summary>
        /// loop through files to backup on server
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        private System.Collections.Generic.List<DataUnit> ReuploadFilesInLoop(long fileId, out long resultFileId)
        {
            using (var operation = this.Operation("GetReuploadFiles"))
            {
                resultFileId = fileId;
                // Asks the backup data service for up to 5000 files for this machine, starting
                // from the given file id.
                var request = new GetReuploadFilesRequest
                {
                    FileId = fileId,
                    FilesCount = 5000,
                    SystemName = Environment.MachineName
                };

                if (operation.IsDebugEnabled)
                {
                    operation.Debug("get filenames from files left to backup from fileId: {0}, files count {1}", request.FileId, request.FilesCount);
                }

                GetReuploadFilesResult response;

                try
                {
                    var credentialsProvider = new CredentialsProvider(Session.Account);
                    using (var channel = WS.Init<IBackupDataService>(10))
                    {
                        // An InvalidToken result is turned into InvalidAuthTokenException inside
                        // the callback so that CallWithTokenRenew sees it. The request's user name
                        // and token are re-read from the provider on each call.
                        response = AuthHelper.CallWithTokenRenew(provider => {
                            request.UserName = provider.Login;
                            request.Token = provider.AuthToken;

                            GetReuploadFilesResult result = channel.Channel.GetReuploadFiles(request);
                            //обновление токена
                            if (result.Result == GetReuploadFilesResultEnum.InvalidToken)
                            {
                                throw new InvalidAuthTokenException();
                            }
                            return result;


                        }, credentialsProvider, "GetReuploadFiles");
                    }
                }
                catch (Exception x)
                {
                    operation.Error(x);
                    return new System.Collections.Generic.List<DataUnit>();
                }

                if (response.Result == GetReuploadFilesResultEnum.Success)
                {
                    if (operation.IsDebugEnabled)
                    {
                        operation.Debug("server returned {0}", response.Files.Count);
                    }

                    var dataUnitsReupload = new System.Collections.Generic.List<DataUnit>();

                    // resultFileId becomes the largest id returned, never smaller than the input.
                    // Each file becomes a BackupsetFile marked ReuploadFile, which later phases
                    // use to tell these apart from ordinary files.
                    foreach (var reuploadFileInfo in response.Files)
                    {
                        if (reuploadFileInfo.Id > resultFileId)
                        {
                            resultFileId = reuploadFileInfo.Id;
                        }
                        dataUnitsReupload.Add(new BackupsetFile(reuploadFileInfo.FileName) { BackupOption = BackupOption.ReuploadFile });
                    }

                    if (operation.IsDebugEnabled)
                    {
                        operation.Debug("return max order id {0}",  resultFileId);
                    }

                    return dataUnitsReupload;
                }

                operation.Error("Failed to get files for reupload. Server response {0}", response.Result);
                return new System.Collections.Generic.List<DataUnit>();
            }
        }

        /// <summary>
        /// Returns null when cancelled, and otherwise the reparse points the enumerator found, for
        /// later warm-up. Sessions whose option lacks ReuploadFile also start a background task
        /// that counts totals for the summary. That task runs on the same enumerator, and its
        /// thread's current operation is set so its logs nest under this one.
        /// </summary>
        private IReadOnlyCollection<DataUnit> ExecuteFiltering(
            IBackupSession session,
            IBackupsetFilter filter,
            IReadOnlyCollection<DataUnit> dataUnits,
            ICloud cloud,
            bool keepWarmup)
        {
            using (var operation = this.Operation("Execute filtering DL-3167"))
            {
                var enumerator = new FileEnumerator(dataUnits, filter, session.Bus);

                if ((session.BackupOption & BackupOption.ReuploadFile) != BackupOption.ReuploadFile)
                {
                    Task.Factory.StartNew(() =>
                    {
                        Operation.Current = operation;
                        CalculateTotalFilesCount(enumerator);
                    });
                }


                // The filter's description, when non-empty, is shown to the user before
                // enumeration starts.
                string imminentActions = filter.Description();
                if (!String.IsNullOrEmpty(imminentActions))
                {
                    session.Bus.Event<Info>().Raise(imminentActions);
                }

                FileErrorHandler failHandler = new FileErrorHandler(session.Bus);
                failHandler.FileError += fingerprintResolver.FileErrorHandlerOnFileError;
                try
                {
                    var batch = new BackupBatch();
                    // Each list holds up to 1000 files or 1 GB from 5 handlers. Lists accumulate
                    // in one batch until ExecuteBatchUpload sends it, and then a new batch begins.
                    foreach (var dataUnitsReupload in enumerator.NextFiles(batchCountMax, batchSizeMaxBytes, batchHandlersCount, failHandler))
                    {
                        if (cancellation.IsCanceled())
                        {
                            return null;
                        }

                        batch.Add(dataUnitsReupload);

                        if (ExecuteBatchUpload(session, cloud, batch, keepWarmup))
                        {
                            batch = new BackupBatch();
                        }

                        if (cancellation.IsCanceled())
                        {
                            return null;
                        }
                    }

                    if (!batch.IsEmpty)
                    {
                        batch.IsLast = true;
                        ExecuteBatchUpload(session, cloud, batch, keepWarmup);
                    }
                }
                finally
                {
                    failHandler.FileError -= fingerprintResolver.FileErrorHandlerOnFileError;
                }

                return enumerator.ReparsePoints;
            }
        }

        /// <summary>
        /// The metadata cloud excludes units whose fingerprints are unchanged, using the resolver's
        /// calculator. Units that come back with a fingerprint join the batch's upload set, and
        /// local backup runs on the current part. When IsTimeToBackup agrees, given the count
        /// limit, thread limit and packet size, the accumulated fingerprints are protected and true
        /// is returned. Otherwise the current part is cleared and accumulation continues.
        /// </summary>
        private bool ExecuteBatchUpload(
            IBackupSession session,
            ICloud cloud,
            BackupBatch batch,
            bool keepWarmup)
        {
            using (this.Operation(Operation.BatchUpload))
            {
                //client is checking for differences in fingerprints
                var calc = new CloudFingerprintCalculator(cloud, fingerprintResolver.CalcFingerprint);
                IReadOnlyCollection<DataUnit> rasult = cloud.MetaDataCloud.Exclude(batch.ItemsToAnalyze, calc, cloud, true);

                // Ransomware marks only raise warnings; marked units are still uploaded.
                if (ransomwareDetector != null)
                {
                    MarkForRansomwareInspection(session, rasult);
                }

                var uploadables = rasult.Where(e => e.Fingerprint != null);
                batch.AddToUpload(uploadables);

                SaveToLocalBackup(session, batch);

                //actual check for server limitations
                if (batch.IsTimeToBackup(batchCountMax, session.Account.BackupThreadsLimit, session.Batcher.PacketSize))
                {
                    calc.NotifyThrottler.Reset();
                    session.Bus.Event<Info>().Raise(Resources.FileBackupPerformer_ProcessBatch_Uploading___EventMsg);
                    cloud.Protect(batch.BatchAccumulated.ToUpload.Select(e => e.Fingerprint).ToArray(), keepWarmup);
                    return true;
                }

                batch.ClearCurrent();
                return false;
            }
        }

        /// <summary>
        /// Runs only for online backups with local backup on, and never inside a reupload session.
        /// Analyzed items not in the current upload set are protected with true, and upload-set
        /// items not among those are protected with false. For example, if A, B and C are analyzed
        /// and B is uploaded, A and C get true and B gets false.
        /// </summary>
        private void SaveToLocalBackup(IBackupSession session, BackupBatch batch)
        {
            if (((session.BackupOption & BackupOption.OnlineBackup) == BackupOption.OnlineBackup) &&
                session.Account.IsLocalBackupOn && !(session is ReuploadBackupSession))
            {
                ILocalBackupUploader localBackupUploader = null;
                try
                {
                    localBackupUploader = localBackupManager.CreateLocalBackupUploader(session);
                    session.Bus.Event<Info>().Raise(Resources.FileBackupPerformer_ProcessBatch_Protecting_files_locally___);

                    // Each fingerprint in the upload set is cast to ProtectRecordBase so its Path
                    // can be compared with the analyzed unit's path.
                    var allToLocal = batch.ItemsToAnalyze.Where(e =>
                        batch.BatchCurrent.ToUpload.All(l => ((ProtectRecordBase)l.Fingerprint).Path != e.Path())).ToList();
                    localBackupUploader.Protect(allToLocal, true);

                    localBackupUploader.Protect(
                        batch.BatchCurrent.ToUpload.Where(e => allToLocal.All(l => l.Path() != e.Path())),
                        false);
                }
                finally
                {
                    // Complete and the collection of locked units run even if protecting throws,
                    // so lockedDataUnits gathers whatever the uploader reported.
                    if (localBackupUploader != null)
                    {
                        localBackupUploader.Complete();
                        lockedDataUnits.AddRange(localBackupUploader.GetLockedDataUnits());
                    }
                }
            }
        }

        /// <summary>
        /// Each unit the detector flags raises a FileWarning, built with Args.FileFailed, and a
        /// Warn message with its path. The LogDetectRansomware setting decides whether the
        /// operation writes a report footer or stays silent.
        /// </summary>
        private void MarkForRansomwareInspection(IBackupSession session, IReadOnlyCollection<DataUnit> rasult)
        {
            void action()
            {
                foreach (var du in rasult)
                {
                    if (ransomwareDetector.IsRansomware(du))
                    {
                        session.Bus.Event<FileWarning>().Raise(Args.FileFailed(du, Resources.FileBackupPerformer_The_file_ransomware_evtmsg));
                        session.Bus.Event<Warn>().Raise(Resources.FileBackupPerformer_The_file_ransomware_evtmsg + " " + du.Path());
                    }
                }
            }


            this.Operation("DL-3167 Сheck ransomware",
                        action,
                        rasult.Count,
                        System.Context.I.LogManager.LogSettings.LogDetectRansomware ? ReportLogModes.LogReportFooter : ReportLogModes.Silence);
        }

        /// <summary>
        /// Runs on a background task started by ExecuteFiltering. Failed files are counted together
        /// with successful ones. For example, 90 files plus 10 failed adds 100. Statistics are
        /// updated and a summary raised only while summarized is still false.
        /// </summary>
        private void CalculateTotalFilesCount(FileEnumerator enumerator)
        {
            using (var operation = this.Operation(Operation.CalculateTotalFilesCount))
            {
                var errorHandler = new FileErrorHandler(Session.Bus);
                errorHandler.FileError += fingerprintResolver.FileErrorHandlerOnFileError;
                enumerator.CalculateTotal(errorHandler);
                errorHandler.FileError -= fingerprintResolver.FileErrorHandlerOnFileError;

                try
                {
                    // Runs on a background thread, so the app culture is set before the localized
                    // summary is produced.
                    DorbeVex.Common.LocalizationManager.SetAppCultureToCurrentThread();

                    if (!summarized)
                    {

                        Session.Statistics.BackupsetFilesCount += (enumerator.TotalCount + enumerator.TotalFailedCount);
                        Session.Statistics.BackupsetFilesSize += enumerator.TotalSize;

                        Session.Bus.Event<BackupSummaryEvent>().Raise(Session.GetSummary());
                    }
                }
                catch (Exception x)
                {
                    operation.Error(x);
                }

                operation.ItemsCount = enumerator.TotalCount + enumerator.TotalFailedCount;
            }
        }

        /// <summary>
        /// Containers are grouped by their own path, files by their parent directory. Image stream
        /// units with credentials register a connection first so GetNetConnection finds it;
        /// otherwise an existing or guest connection is used. Units whose path is not UNC are only
        /// logged and left out of the map, so they are never processed.
        /// </summary>
        Dictionary<INetworkConnection, List<DataUnit>> PrepareUncDrivesMap(IReadOnlyCollection<DataUnit> dataUnits)
        {
            var dictMap = new Dictionary<INetworkConnection, List<DataUnit>>();
            foreach (var id in dataUnits)
            {
                var path = id.Path();
                if (!id.IsContainer)
                {
                    path = Path.GetDirectoryName(path);
                }

                if (path.IsUnc())
                {
                    // let's try to find connection that was already defined(mapped) earlier

                    if (id is ImageStreamFolderUnit idImageStream && idImageStream.Credentials != null)
                    {
                        Session.NetworkManager.AddConnection(new NetworkConnection(path, idImageStream.Credentials));
                    }

                    INetworkConnection netConnection = Session.NetworkManager.GetNetConnection(path) ?? Session.NetworkManager.NewGuestNetConnection(path);

                    // Units sharing a connection object are grouped into one list, so each
                    // connection is opened once.
                    if (!dictMap.TryGetValue(netConnection, out List<DataUnit> lstNetworkPackages))
                    {
                        lstNetworkPackages = new List<DataUnit>();
                        dictMap[netConnection] = lstNetworkPackages;
                    }
                    lstNetworkPackages.Add(id);
                }
                else
                {
                    Operation.Current?.Warn("Path can't begin with letter: {0}", path);
                }
            }
            return dictMap;
        }

        /// <summary>
        /// For each connection group: open the connection, map unit paths onto its local name when
        /// it is mapped, wait for access, then run the phase. A failure to connect or gain access
        /// reports the group as failed and moves to the next group. Reparse points from all groups
        /// are returned together.
        /// </summary>
        private IReadOnlyCollection<DataUnit> ProcessUncUnits(ICloud cloud, IReadOnlyCollection<DataUnit> dataUnits, Func<IReadOnlyCollection<DataUnit>, IReadOnlyCollection<DataUnit>> actionPhase)
        {
            using (var operation = this.Operation("ProcessUncUnits"))
            {
                var dictMap = PrepareUncDrivesMap(dataUnits);

                var result = new System.Collections.Generic.List<DataUnit>();
                foreach (var pair in dictMap)
                {
                    var netConnection = pair.Key;
                    var dataUnitsPackage = pair.Value;

                    try
                    {
                        Session.NetworkManager.OpenNetConnection(netConnection);
                        if (netConnection.IsMapped)
                        {
                            dataUnitsPackage.ForEach(e => e.MapTo(netConnection.LocalName, netConnection.RemoteName));
                        }
                    }
                    catch (Exception x)
                    {
                        var xStringForUser = string.Format(Resources.FileBackupPerformer_ProcessUncUnits_Cannot_connect_to___0___with___1______2_, netConnection.RemoteName, netConnection.Login, x.Message);
                        var xString = "Cannot connect to {" + netConnection.RemoteName + "} with {" + netConnection.Login + "}" + "::exception::" + x.Message;
                        operation.Error(x, xString);
                        Session.Bus.Event<Error>().Raise(xStringForUser);
                        MarkPackAsNotBackupedDueError(cloud, dataUnitsPackage, xStringForUser);
                        continue;
                    }
                    try
                    {
                        AwaitAccessToNetConnection(netConnection);
                    }
                    catch (Exception x)
                    {
                        operation.Error(x);
                        Session.Bus.Event<Error>().Raise(x.Message);
                        MarkPackAsNotBackupedDueError(cloud, dataUnitsPackage, x.Message);
                        continue;
                    }
                    var lockedUnits = actionPhase(dataUnitsPackage);
                    if (lockedUnits != null)
                    {
                        result.AddRange(lockedUnits);
                    }
                }

                // Only image stream sessions check whether the mapped drive recorded on the server
                // still matches the one used now.
                if (Session.BackupType.HasAll(BackupType.Imagestream))
                {
                    CheckBackupLocationPath(dictMap);
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// From each group, the first mapped unit is taken. These are ordered by local root, and
        /// the first becomes the current mapping; a warning lists them when there is more than one.
        /// The values are compared case-insensitively with the server's. Null equals null, so with
        /// no mapping and nothing stored, nothing is uploaded. First throws when no image stream
        /// folder has the session's id.
        /// </summary>
        private void CheckBackupLocationPath(Dictionary<INetworkConnection, List<DataUnit>> dictMap)
        {
            using (var operation = this.Operation("CheckBackupLocationPath"))
            {
                KeyValuePair<INetworkConnection, List<DataUnit>>[] mappedFolders = dictMap.Where(ex => ex.Value.Any(e => e.IsMapped)).ToArray();

                var currentImageStreamFolder = Session.ImageStreamSettings.ImageStreamFolders.First(id => id.PathHashId == Session.Id);
                string currentMappedAlias = null;
                string mappedRemoteRoot = null;

                if (mappedFolders.Count() > 0)
                {
                    var firstMappedFolder = mappedFolders.Select(ex => ex.Value.First(e => e.IsMapped)).OrderBy(e => e.MappedLocalRoot).ToArray();
                    var mappedFolder = firstMappedFolder.First();

                    if (firstMappedFolder.Length > 1)
                    {
                        operation.Warn("Long Unc Pathes:" + string.Join("\n", firstMappedFolder.Select(e => "\"" + e.MappedLocalRoot + "\" -> \"" + e.MappedRemoteRoot + "\"")) + ".");
                    }

                    mappedRemoteRoot = mappedFolder.MappedRemoteRoot;
                    currentMappedAlias = mappedFolder.MappedLocalRoot;

                    operation.Info("\"" + currentMappedAlias + "\" -> \"" + mappedRemoteRoot + "\" set as MappedUncDrive for backup with Id:" + Session.Id + ".");
                    operation.Info("MappedUncDrive on server is " + currentImageStreamFolder.FolderPathUncMappedPart + " Alias:" + currentImageStreamFolder.FolderPathUncMappedPartAlias + ".");
                }

                bool isCurMappedAliasEq = string.Compare(currentMappedAlias, currentImageStreamFolder.FolderPathUncMappedPartAlias, StringComparison.OrdinalIgnoreCase) == 0;
                bool isMappedRemoteRootEq = string.Compare(mappedRemoteRoot, currentImageStreamFolder.FolderPathUncMappedPart, StringComparison.OrdinalIgnoreCase) == 0;

                // Any difference, including a mapping that has disappeared, overwrites both stored
                // values and uploads the whole image stream settings.
                if (!isCurMappedAliasEq || !isMappedRemoteRootEq)
                {
                    operation.Info("Changed MappedUncDrive");
                    currentImageStreamFolder.FolderPathUncMappedPart = mappedRemoteRoot;
                    currentImageStreamFolder.FolderPathUncMappedPartAlias = currentMappedAlias;

                    operation.Operation("UpdateMappedUncDriveOnTheServer", () => { return imagestreamRepository.UploadSettings(Session.Account, Session.ImageStreamSettings); });
                }
            }
        }

        /// <summary>
        /// Each unit counts toward the backupset total, raises a FileFailed with the user-facing
        /// message, and is passed to cloud.Skip with true.
        /// </summary>
        private void MarkPackAsNotBackupedDueError(ICloud cloud, IEnumerable<DataUnit> dataUnitsPackage, string xStringForUserMsg)
        {
            foreach (var dataUnit in dataUnitsPackage)
            {
                Session.Statistics.BackupsetFilesCount++;

                Session.Bus.Event<FileFailed>().Raise(Args.FileFailed(dataUnit, xStringForUserMsg));

                cloud.Skip(dataUnit, true);
            }
        }

        /// <summary>
        /// Polls access once a second, up to 30 times, so the wait is about 30 seconds at most. The
        /// waiting message is raised only on the first failed poll. If access is still denied,
        /// PathUtils.AccessFolder is called, and ProcessUncUnits reports any exception it throws.
        /// </summary>
        private void AwaitAccessToNetConnection(INetworkConnection netConnection)
        {
            var path = Path.GetLongPath(netConnection.RemoteName);

            var counter = 0L;
            bool isAccessed;
            while (!(isAccessed = PathUtils.CanAccessFolder(path)) && counter < 30)
            {
                using (this.Operation(Operation.AwaitAccessToNetConnection))
                {
                    if (counter == 0)
                    {
                        Session.Bus.Event<Info>().Raise(String.Format(Resources.FileBackupPerformer_AwaitAccessToNetworkConnection_Awaiting_access_to__0_EventMsg, netConnection.RemoteName));
                    }

                    counter++;
                    Thread.Sleep(1000);
                }
            }

            if (isAccessed)
            {
                Session.Bus.Event<Info>().Raise(Resources.FileBackupPerformer_AwaitAccessToNetworkConnection_Access_granted_EventMsg);
            }
            else
            {
                PathUtils.AccessFolder(path);
            }
        }

        /// <summary>
        /// Scanner settings are loaded with a flag that is true only when isHashEqualPreviousPolicy
        /// is false and the backup type lacks Reupload. Null settings or DoNotScan return an empty
        /// list.
        /// </summary>
        private List<DataUnit> GetScannerBackupset(IEnumerable<DataUnit> dataUnitsSourceDirectories)
        {
            var scannerSettings = new ScanSettingsRepository(Session.Account, DB.Config()).Load(!isHashEqualPreviousPolicy && ((Session.BackupType & BackupType.Reupload) != BackupType.Reupload));
            var scanner = scannerSettings == null ? null : new SmartScanner(scannerSettings);

            if (scanner == null || scanner.SmartScannerSettings.DoNotScan)
            {
                return new List<DataUnit>();
            }

            Session.Bus.Event<Info>()
                .Raise(Resources.FileBackupPerformer_GetScannerBackupset_Scanning_filesystem_evtmsg);

            if (cancellation.IsCanceled())
                return new List<DataUnit>();

            // ScanStart is awaited synchronously, and then IsScanning is polled every second. A
            // cancel during polling returns an empty list.
            scanner.ScanStart().Wait();

            do
            {
                if (cancellation.IsCanceled())
                {
                    return new List<DataUnit>();
                }

                Thread.Sleep(1000);
            } while (scanner.IsScanning);

            // Source directories and every image stream folder are excluded from the results, so
            // files already covered elsewhere are not added twice.
            foreach (var sourceDirectory in dataUnitsSourceDirectories)
            {
                scanner.SmartScannerSettings.ExcludeFromResults(sourceDirectory.PathWeak());
            }

            foreach (var imageDir in imagestreamRepository.Load(Session.Account, null, null).Select(ex => ex.Path()))
            {
                scanner.SmartScannerSettings.ExcludeFromResults(imageDir);
            }

            var count = scanner.SmartScannerSettings.SmartScannerFilesCount;
            Session.Bus.Event<Info>()
                .Raise(string.Format(Resources.FileBackupPerformer_GetScannerBackupset_Scan_completed_num_files_found_evtmsg,
                    count));

            return scanner.SmartScannerSettings.ScannedFiles;
        }

        private void EndTimerCallback(object state)
        {
            OnEndTimeReached();
        }

        /// <summary>
        /// Sets the culture so the localized warning is correct on the timer thread. Setting
        /// cancelRequested does not interrupt any work; each loop stops at its next IsCanceled
        /// check.
        /// </summary>
        private void OnEndTimeReached()
        {
            DorbeVex.Common.LocalizationManager.SetAppCultureToCurrentThread();
            cancelRequested = true;
            Session.Bus.Event<Warn>().Raise(Resources.FileBackupPerformer_EndTimeReached_Backup_End_Time_reached_evtmsg);
        }

        /// <summary>
        /// Combines the end-time flag from its owning performer with the session's user-cancel
        /// flag. It is passed to uploaders and policy appliers and checked throughout this class.
        /// </summary>
        sealed class LocalCancellation : ICancellation
        {
            private readonly FileBackupPerformer backupperformer;
            private readonly IBackupSession session;

            public LocalCancellation(FileBackupPerformer performer, IBackupSession session)
            {
                backupperformer = performer;
                this.session = session;
            }

            public bool IsCanceled()
            {
                return backupperformer.cancelRequested || session.IsUserCanceled;
            }

            /// <summary>
            /// Throws OperationCanceledException for callers that stop work by exception rather
            /// than by polling IsCanceled.
            /// </summary>
            public void ThrowIfCancellationRequested()
            {
                if (IsCanceled())
                {
                    throw new OperationCanceledException();
                }
            }
        }

        #endregion Methods
    }
}
