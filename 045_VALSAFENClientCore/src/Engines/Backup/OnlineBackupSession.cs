/*
 * Holds the state and services of one online backup run and closes it out. The constructor checks
 * and stores its dependencies, works out the end time, settles the image stream or policy id, and
 * opens a CSV report that listens on the bus. Backup code then reads the session's cancellation,
 * throttler, impersonation and lazily built network objects. Cancellation has two sources:
 * ResetCancellationToken creates the token source that StopUpload cancels and that AppCancellation
 * wraps, and SessionCancellation combines that with the user's cancellation. Dispose ends the run
 * by saving the last backup time, raising result events, possibly mailing a report, finishing the
 * CSV report and freeing resources.
 */
using IThrottler = DorbeVex.Client.Library.Core.Throttling.IThrottler;
using Caliburn.Micro;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engines.Backup.CM;
using VALSAFEN.Client.Core.Engines.Backup.Statistics;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport;
using VALSAFEN.Client.Core.Engines.Reporting.Mail;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools.Throttling;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia.Policy;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.ObraLio.Contracts;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using ImageStream = VALSAFEN.Contracts.Pelnotia.ImageStream;
using FileAttributes = System.IO.FileAttributes;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    /// <summary>
    /// Also relays maintenance start and end messages to the bus through Handle; the constructor
    /// subscribes it on the log manager's event aggregator.
    /// </summary>
    public sealed class OnlineBackupSession : Logged, IBackupSession, IHandle<MaitenanceStateMessage>
    {
        /// <summary>
        /// Each session gets its own fingerprint calculator built on a SHA-256 hash calculator.
        /// </summary>
        public IFingerprintCalculator FingerprintCalculator { get; } = new FingerprintCalculator(new Sha256HashCalculator());

        private readonly Request _request;
        /// <summary>
        /// Nullable so the property getter can fall back to CancellationToken.None; the constructor
        /// sets it through ResetCancellationToken.
        /// </summary>
        private CancellationToken? _backupTerminationToken;
        /// <summary>
        /// Replaced by each ResetCancellationToken call; StopUpload cancels whichever source is
        /// current at that moment.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private readonly CentralManagementBackupEventSender _cm;
        private Domain.IFileReader _fileReader;
        private INetworkManager _networkManager;
        private IWindowsUserContext _impersonation;
        /// <summary>
        /// Used by Name(); the constructor and GetJobName create their own repository instances
        /// instead.
        /// </summary>
        private readonly IImageStreamRepository _imageStreamRepository = new ImageStreamRepository();
        private readonly string _reportsFolder;
        private CsvFileReport _csvReport;

        public OnlineBackupSession(Account account, Request request, IBatcher batcher, ICancellation userCancellation, Events.EventBus.IEventBus eventBus, IProtectRepository protectRepository, Statistics.IBackupStatistics statistics, IInstantSpeedCalculator instantSpeedCalculator, IThrottler throttler, Guid backupSessionId)
        {
            BackupSessionId = backupSessionId;
            // Once subscribed, Handle receives every MaitenanceStateMessage published on that
            // aggregator.
            Context.I.LogManager.EventAggregator.Subscribe(this);
            Account = Guard.AgainstNull(account, "account");
            _request = Guard.AgainstNull(request, "request");
            UserCancellation = Guard.AgainstNull(userCancellation, "userCancellation");
            Batcher = Guard.AgainstNull(batcher, "batcher");
            Bus = Guard.AgainstNull(eventBus, "eventBus");
            ProtectRepository = Guard.AgainstNull(protectRepository, "protectRepository");
            Statistics = statistics;
            InstantSpeedCalculator = Guard.AgainstNull(instantSpeedCalculator, "instantSpeedCalculator");
            Throttler = Guard.AgainstNull(throttler, "throttler");
            BackupServer = account.BackupServer;
            InfiniscaleServer = account.InfiniscaleServer;
            _cm = new CentralManagementBackupEventSender(account, statistics, eventBus);

            // The CSV file report of the run, written from the file events on the bus, as the
            // restore writes its own (RecoveryProcessor).
            _reportsFolder = ApplicationSettings.CsvReportsFolderFor(account.Login);
            // The folder must exist before CsvFileReport is created, since the report is written
            // into it.
            if (!Directory.Exists(_reportsFolder))
                Directory.CreateDirectory(_reportsFolder);
            // Kept until Dispose, which finishes the report and then applies retention to the
            // folder.
            _csvReport = new CsvFileReport(_reportsFolder, VALSAFEN.Client.Core.Tools.SystemClock.Now, request.Type.FinalBackupType(), new CsvFileReportWriter(), eventBus);

            StartTime = request.StartTime;
            // Only the time of day of request.EndTime is used, placed on or after StartTime: with
            // StartTime at 22:00 and an end time of 02:00, 02:00 − 22:00 = −20 h, and because
            // 02:00 <= 22:00 a day is added, giving StartTime + 4 h. Equal times give a full 24 h.
            // A default request.EndTime leaves EndTime at default, which IsEndTimeReached and
            // EndTimeLeft treat as no limit.
            EndTime = request.EndTime == default(DateTime) 
                ? default(DateTime) 
                : StartTime + (request.EndTime.TimeOfDay - StartTime.TimeOfDay + (request.EndTime.TimeOfDay <= StartTime.TimeOfDay ? new TimeSpan(24, 0, 0) : new TimeSpan()));
            BackupOption = BackupOptionHelper.From(request.Type);
            IgnorePolicy = request.IgnorePolicy;
            // Must run before anything calls StopUpload, which cancels _cancellationTokenSource
            // without a null check.
            ResetCancellationToken();

            switch (request.Type.FinalBackupType())
            {
                case BackupType.Imagestream:
                    {
                        // These settings are what the later Load calls in Name and GetJobName pass
                        // back to the repository.
                        ImageStreamSettings = new ImageStreamRepository().GetSettings(account);

                        // A purely numeric Id is treated as a folder id: for Id "17", if a folder
                        // with ImageStreamFolderId 17 exists, Id becomes that folder's PathHashId;
                        // otherwise it stays "17". The setter writes the new value into the
                        // request.
                        if (!string.IsNullOrWhiteSpace(Id) && Id.All(char.IsDigit))
                        {
                            int oldId = int.Parse(Id);
                            var folder = ImageStreamSettings.ImageStreamFolders.FirstOrDefault(isf => isf.ImageStreamFolderId == oldId);
                            if (folder != null)
                                Id = folder.PathHashId;
                        }
                        break;
                    }
                default:
                    {
                        // Only policy requests set Id, download the policy and apply its throttler
                        // settings; for any other request BackupPolicy stays null.
                        if (BackupPolicySessionFactory.IsBackupPolicyRequest(request))
                        {
                            var policySessionFactory = new BackupPolicySessionFactory(request);
                            Id = policySessionFactory.BackupPolicyId;
                            BackupPolicy = policySessionFactory.DownloadPolicy();
                            // Applied here, in the constructor, so the policy's throttling is in
                            // place before any upload uses the throttler.
                            Throttler.ApplySettings(policySessionFactory.GetThrottlerSettings(BackupPolicy));
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// The image stream flag is checked before the policy flag; the name is the first loaded
        /// record's Path(), the policy name, or empty when neither applies or no record loads.
        /// </summary>
        public string GetJobName()
        {
            if (Account == null)
            {
                return string.Empty;
            }

            if (BackupOption.HasFlag(Domain.BackupOption.IsImagestream))
            {
                var records = new ImageStreamRepository().Load(Account, ImageStreamSettings, Id);
                if (records == null || records.Count == 0)
                {
                    return string.Empty;
                }
                return records[0].Path();
            }
            else if (BackupOption.HasFlag(Domain.BackupOption.IsBackupPolicy))
            {
                return BackupPolicy.PolicyName;
            }

            return string.Empty;
        }

        public bool IsScanForInfectionEnabled { get; set; }

        public bool IgnorePolicy { get; }

        public PolicyInfo BackupPolicy { get; }

        #region IBackupSession Members

        public IInfiniscaleServer InfiniscaleServer { get; }
        public IEventBus Bus { get; }

        public BackupType BackupType
        {
            get { return _request.Type; }
        }

        public ScheduleTypes ScheduleType
        {
            get { return _request.ScheduleType; }
        }

        public IWindowsUserContext GetImpersonationContext()
        {
            // Built once from the request's Windows user and calling process, then cached; Dispose
            // disposes it only if it was created.
            return _impersonation ?? (_impersonation = WindowsUserContext.GetMultipleImpersonationContext(CurrentOSUser, CallingProcessName));
        }

        /// <summary>
        /// Reads and writes go straight to the request, so the constructor's Id rewrites also
        /// change _request.Id.
        /// </summary>
        public string Id
        {
            get { return _request.Id; }
            set { _request.Id = value; }
        }

        public Guid BackupSessionId { get; }
        public BackupOption BackupOption { get; }

        public DateTime StartTime { get; }
        public DateTime EndTime { get; }

        /// <summary>
        /// False whenever no end time is set; true from the exact moment of EndTime onward.
        /// </summary>
        public bool IsEndTimeReached(DateTime when)
        {
            return EndTime != default(DateTime) && when >= EndTime;
        }

        /// <summary>
        /// Zero both when there is no end time and when it has passed, so IsEndTimeReached is
        /// needed to tell them apart; with EndTime at 02:00 and when at 01:30 the result is 30
        /// minutes.
        /// </summary>
        public TimeSpan EndTimeLeft(DateTime when)
        {
            if (EndTime == default(DateTime))
            {
                return default(TimeSpan);
            }

            if (when > EndTime)
            {
                return default(TimeSpan);
            }

            return EndTime - when;
        }

        public Account Account { get; }
        public IBatcher Batcher { get; }
        public IProtectRepository ProtectRepository { get; }
        public IBackupStatistics Statistics { get; }

        public string CurrentOSUser
        {
            get { return _request.WindowsUser; }
        }

        public string CallingProcessName
        {
            get { return _request.CallingProcessName; }
        }

        public CancellationToken BackupTerminationToken
        {
            get { return _backupTerminationToken ?? CancellationToken.None; }
            set { _backupTerminationToken = value; }
        }

        public ImageStream.ImageStreamSettings ImageStreamSettings { get; set; }

        public bool IsUserCanceled
        {
            get { return UserCancellation.IsCanceled(); }
        }

        public ICancellation UserCancellation { get; }

        public ICancellation AppCancellation { get; private set; }

        /// <summary>
        /// A new object on each read that captures the AppCancellation current at that moment; one
        /// taken before ResetCancellationToken keeps watching the old token.
        /// </summary>
        public ICancellation SessionCancellation
        {
            get { return new OrCancellation(UserCancellation, AppCancellation); }
        }

        public bool IsReportRequired { get; set; }

        public IThrottler Throttler { get; set; }

        /// <summary>
        /// Created on first use over NetworkManager, which is itself created on first use from the
        /// request's network shares.
        /// </summary>
        public Domain.IFileReader FileReader
        {
            get { return _fileReader ?? (_fileReader = new NetworkFileReader(this.NetworkManager)); }
        }

        public INetworkManager NetworkManager
        {
            get { return _networkManager ?? (_networkManager = new NetworkManager(_request.NetShares)); }
        }

        /// <summary>
        /// Totals take the larger of the run's total and backup-set figures, count and size
        /// separately: 10 total files against 12 in the backup set gives 12.
        /// </summary>
        public BackupSummary GetSummary()
        {
            return new BackupSummary
            {
                AccountName = Account.Login,
                BackupType = BackupType,
                BackupTypeDescription = BackupOptionDescription.Get(BackupOption),
                StartTime = StartTime,
                EndTime = EndTime,
                FilesTotal = new CountSize
                {
                    Count = Math.Max(Statistics.TotalFilesCount, Statistics.BackupsetFilesCount),
                    Size = Math.Max(Statistics.TotalFilesSize, Statistics.BackupsetFilesSize)
                },
                FilesUnchanged = new CountSize
                {
                    Count = Statistics.UnchangedFilesCount,
                    Size = Statistics.UnchangedFilesSize
                },
                FilesProtected = new CountSize
                {
                    Count = Statistics.UploadedFilesCount,
                    Size = Statistics.UploadedFilesSize
                },
                FilesFailed = new CountSize
                {
                    Count = Statistics.FailedFilesCount,
                    Size = Statistics.FailedFilesSize
                },
                ProgressPercent = Statistics.ProgressPercent,
                IsProgressPercent = Statistics.IsProgressPercent
            };
        }

        public IBackupServer BackupServer { get; }

        public IInstantSpeedCalculator InstantSpeedCalculator { get; }
        public Exception AuthException { get; set; }

        /// <summary>
        /// False when there is no account.
        /// </summary>
        public bool AllowUploadOverAccountSize
        { 
            get{ return Account?.AllowUploadOverAccountSize ?? false; }
        }

        /// <summary>
        /// Normal backups use a fixed label and other types their description; an image stream run
        /// with an Id also names the folder from the first loaded record's PathWeak().
        /// </summary>
        public string Name()
        {
            var type = _request.Type.FinalBackupType();
            var typeStr = type == BackupType.Normal ? Resources.BackupTypes_FileFolderOnline : (type.Description());
            var result = string.Format(Resources.OnlineBackupSession_Name__0__backup, typeStr);
            if (type == BackupType.Imagestream && !string.IsNullOrEmpty(Id))
            {
                var records = _imageStreamRepository.Load(Account, ImageStreamSettings, Id);
                if (records.Count > 0)
                {
                    result = string.Format(Resources.OnlineBackupSession_Name__0__for_folder___1__, result, records[0].PathWeak());
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Dispose releases impersonation before the report and event work that follows, and
        /// disposes the speed calculator last.
        /// </summary>
        public void Dispose()
        {
            _impersonation?.Dispose();

            // Set on every Dispose, including cancelled and failed runs, using local time.
            Account.LastBackupTime = DateTime.Now;
            Global.AccountRepository.Save(Account);

            if (IsUserCanceled)
            {
                Bus.Event<Warn>().Raise(Resources.BackupCancelled);
                // Raised with an empty path and the Cancelled status.
                Bus.Event<Events.FileFolder.FileStatusChanged>().Raise(string.Empty, FileStatus.Cancelled);
            }

            if (Statistics.FailedFilesCount > 0) // always report in the UI since we don't want data loss and show backup problems
            {
                string message = string.Format(Resources.OnlineBackupSession_Dispose_Failed_to_backup__0__file_s__1__See_more_details_in_backup_session_info_EventMsg, Statistics.FailedFilesCount, Statistics.FailedFilesSize.ToSizeString());
                Bus.Event<Error>().Raise(message);
            }

            var isReportRequired = true; //default for VStore backups
            // When the type has any of Normal, SystemImage or Database, a report is sent only if
            // IsReportRequired was set or the user cancelled; other types keep the default of
            // true.
            if (_request.Type.HasAny(BackupType.Normal | BackupType.SystemImage | BackupType.Database))
            {
                isReportRequired = this.IsReportRequired || this.IsUserCanceled;
            }

            // Mail goes out only when the build enables reports, the account asks for them, the
            // account has an address and the report is required.
            if (BuildSettings.BackupReportsEnabled
                && this.Account.SendEmailReport
                && this.Account.HasEmail
                && isReportRequired
                )
            {
                string appCaption = Global.RebrandingHolder.ApplicationCaptionBranded;

                // Name() is evaluated twice, once for the subject and once for BackupName.
                OnlineBackupEmailReport report = new OnlineBackupEmailReport(Statistics, _request.Credo.Login, appCaption)
                {
                    Subject = $"{appCaption} {Resources.OnlineBackupSession_Dispose_Report} - {Environment.MachineName} - {_request.Credo.Login} - {Name()}",
                    BackupName = Name()
                };

                Account.RefreshInformation(); // Refresh information to make sure SendEmailReport setting is up-to-date.

                EmailSender sender = new EmailSender();
                var emailSent = sender.Send(report, Account);

                if (emailSent)
                {
                    Bus.Event<Info>().Raise(string.Format(Resources.OnlineBackupSession_Dispose_Email_report_is_sent_to___0__EventMsg, Account.Email));
                }
                else
                {
                    Bus.Event<Warn>().Raise(string.Format(Resources.OnlineBackupSession_Dispose_Failed_to_send_email_to___0__EventMsg, Account.Email));
                }
            }

            _cm?.Dispose();

            // The report is finished once; retention then keeps the configured number of this
            // type's reports.
            if (_csvReport != null)
            {
                _csvReport.Dispose();
                // Clearing the field means a second Dispose neither finishes the report again nor
                // reruns retention.
                _csvReport = null;
                // The folder is listed after the report is disposed, so this run's file counts
                // toward the kept total for its final backup type.
                new CsvFileReportRetention(Directory.GetFiles(_reportsFolder)).Keep(_request.Type.FinalBackupType(), ApplicationSettings.CsvReportsKeepLast);
            }

            _networkManager?.Dispose();

            // Runs cut off by the user or by the end time get no completion message.
            if (!IsUserCanceled && !IsEndTimeReached(DateTime.Now))
            {
                string msg = string.Format(Resources.OnlineBackupSession_Dispose__0__for__1__completed_, Name(), _request.Credo.Login);
                Bus.Event<Info>().Raise(msg);
            }

            InstantSpeedCalculator.Dispose();
        }

        public void StopUpload()
        {
            Log.Warn("Stopping upload");
            // The stack trace records which caller stopped the upload.
            Log.Warn(new StackTrace().ToString());
            // BackupTerminationToken and AppCancellation see this until ResetCancellationToken
            // replaces them with a fresh source.
            _cancellationTokenSource.Cancel();
        }

        public event EventHandler OnServiceShutDown;

        public void ServiceShutDown()
        {
            // Does nothing when no handler is attached.
            OnServiceShutDown?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// After a StopUpload this gives a new, uncancelled token; earlier tokens and
        /// AppCancellation instances stay cancelled.
        /// </summary>
        public void ResetCancellationToken()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            BackupTerminationToken = _cancellationTokenSource.Token;

            AppCancellation = new TokenCancellationImpl(BackupTerminationToken);
        }

        /// <summary>
        /// Adapts a CancellationToken to ICancellation so token-based stopping fits the session's
        /// cancellation interface.
        /// </summary>
        private class TokenCancellationImpl : ICancellation
        {
            private readonly CancellationToken _token;

            public TokenCancellationImpl(CancellationToken token)
            {
                _token = token;
            }

            public bool IsCanceled()
            {
                return _token.IsCancellationRequested;
            }

            public void ThrowIfCancellationRequested()
            {
                if (IsCanceled()) throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Cancelled when either side is; the first is checked first and the second only if the
        /// first is not cancelled.
        /// </summary>
        private class OrCancellation : ICancellation
        {
            private readonly ICancellation _first;
            private readonly ICancellation _second;

            public OrCancellation(ICancellation first, ICancellation second)
            {
                _first = first;
                _second = second;
            }

            public bool IsCanceled()
            {
                return _first.IsCanceled() || _second.IsCanceled();
            }

            public void ThrowIfCancellationRequested()
            {
                if (IsCanceled()) throw new OperationCanceledException();
            }
        }

        public void Handle(MaitenanceStateMessage message)
        {
            switch (message.State)
            {
                case MaitenanceStateMessage.States.Started:
                    {
                        // Sets the app culture on the delivering thread so the localized messages
                        // come out in the application's language.
                        LocalizationManager.SetAppCultureToCurrentThread();
                        Bus.Event<Info>().Raise(Resources.MaintenancePleaseWait);
                        break;
                    }
                case MaitenanceStateMessage.States.Completed:
                    {
                        LocalizationManager.SetAppCultureToCurrentThread();
                        Bus.Event<Info>().Raise(Resources.MaintenanceCompleted);
                        break;
                    }
                // Any state other than Started or Completed throws.
                default: throw new InvalidEnumArgumentException();
            }
        }
    }
}
