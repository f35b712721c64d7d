using System;
using System.Collections.Generic;
using System.Linq;
using Operations.Logger;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.CentralManagement.ServiceContracts;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.Exceptions;

namespace DorbeVex.Client.Library.Web
{
    /// <summary>
    /// Retry connection if binding failed to connect first time
    /// </summary>
    public class FailOverWebBinding : WebBinding
    {
        /// <summary>
        /// Used as bit flags: each set value marks a server reported unreachable and not yet marked
        /// as connected again.
        /// </summary>
        private enum Outdate
        {
            None = 0,
            BackupServerName = 1,
            UploadServerName = 2,
        }

        private readonly ILog mLog = Context.I.LogManager.GetLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Minimal delay - after this delay we will retry to get new backup server.
        /// We will wait twice more for each retry. When total reaches maximal - we will retry once in that time.
        /// </summary>
        private static readonly TimeSpan kRetryPeriodStart = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Maximal to retry to get new backup server.
        /// </summary>
        private static readonly TimeSpan kRetryPeriodMax = TimeSpan.FromMinutes(8);

        private readonly object mRetryLock = new object();
        /// <summary>
        /// Current backoff step; it doubles on each refresh and is capped at kRetryPeriodMax.
        /// </summary>
        private TimeSpan mCurRetry = kRetryPeriodStart;
        /// <summary>
        /// Also starts the first wait, so no refresh is allowed within the first minute after
        /// construction.
        /// </summary>
        private DateTime mTransactionTime = DateTime.UtcNow;
        private volatile string mBackupServerName;
        private volatile string mUploadServerName;
        /// <summary>
        /// None means every server reported as failing has since connected again.
        /// </summary>
        private volatile Outdate mWebsInUse;

        public FailOverWebBinding(string infiniscaleServer, string backupServer, string uploadServer, string centralManagementServer, string emailServer, bool uploadViaSsl)
            : base(infiniscaleServer, backupServer, uploadServer, centralManagementServer, emailServer, uploadViaSsl)
        {
        }

        /// <summary>
        /// Be aware that this list should be used only if web do not require authentication.
        /// If you need it - adopt VALSAFENWebSvc.Connect method.
        /// </summary>
        private static readonly HashSet<Type> ProhibitedWebs = new HashSet<Type>(new []
        {
            typeof (VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.IBackupDataService),
            typeof (VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService.IClientBackupService),
            typeof (VALSAFEN.Contracts.BackupServer.FMS.ProtectService.IProtectService),
            typeof (VALSAFEN.Contracts.BackupServer.RDSS.IRecover),
            typeof (VALSAFEN.Contracts.BackupServer.RDSS.IUtilities),
            typeof (VALSAFEN.Contracts.BackupServer.RDSS.IProcess),
            typeof (VALSAFEN.Contracts.BackupServer.RDSS.IParamlist),
            typeof (VALSAFEN.Contracts.BackupServer.RDSS.IProtectSvc),
            typeof (VALSAFEN.Contracts.BackupServer.RDSS.IBulkWebMethods),
        });

        /// <summary>
        /// Be aware that this list should be used only if web do not require authentication.
        /// If you need it - adopt VALSAFENWebSvc.Connect method.
        /// </summary>
        private static readonly HashSet<Type> OnlyBackupServerFailOvers = new HashSet<Type>(ProhibitedWebs.Concat(new[]
        {
            typeof (ICentralManagementService),
        }));

        protected override IWebService<T> CreateWebService<T>(WebParams wp, int? retryAttempts)
        {
            // Only these contracts get the failover wrapper; all others use the plain base
            // service.
            if (OnlyBackupServerFailOvers.Contains(typeof(T)))
            {
                // This svc needs fail over (only BackupServer for now)
                var backupServerFailOverWebService = new FailOverBackupServerWebService<T>(this, wp.TimeoutSec, wp.MessageVersion) { Attempts = retryAttempts };
                return backupServerFailOverWebService;
            }
            return base.CreateWebService<T>(wp, retryAttempts);
        }

        public override string BackupServerName => !string.IsNullOrEmpty(mBackupServerName) ? mBackupServerName : base.BackupServerName;

        public override string UploadServerName => !string.IsNullOrEmpty(mUploadServerName) ? mUploadServerName : base.UploadServerName;

        public override string UploadUrl
        {
            get
            {
                // An empty base URL has no host to replace, so it is returned as is.
                if (string.IsNullOrEmpty(base.UploadUrl))
                    return base.UploadUrl;
                // Only the host changes; scheme, port and path come from the base URL.
                var uploadUrl = new UriBuilder(base.UploadUrl) { Host = UploadServerName };
                return uploadUrl.ToString();
            }
        }

        public override string Url<T>()
        {
            // ICentralManagementService gets the failover wrapper but keeps its base URL, since
            // only ProhibitedWebs are rerouted to the refreshed backup server.
            if (!ProhibitedWebs.Contains(typeof(T)) || string.IsNullOrEmpty(mBackupServerName))
                return base.Url<T>();

            var url = new UriBuilder(base.Url<T>()) { Host = mBackupServerName };
            return url.ToString();
        }

        /// <summary>
        /// Returns true only when the account was refreshed. The time since the last refresh must
        /// reach twice the current step: 30 s requires 60 s, then 120, 240 and 480 s. Once the step
        /// is capped at 8 minutes, a refresh is allowed every 8 minutes.
        /// </summary>
        private bool RequestNewServer()
        {
            var needUpdateServerName = false;

            // Does not block: if another thread is already refreshing, this caller gets false
            // instead of starting a second refresh.
            if (System.Threading.Monitor.TryEnter(mRetryLock))
            {
                try
                {
                    var spentTime = DateTime.UtcNow - mTransactionTime;
                    var nextRetryTime = mCurRetry + mCurRetry;
                    var mayUpdateAccountInfo = spentTime >= nextRetryTime || spentTime >= kRetryPeriodMax;
                    mLog.Info("Spent {0} from last attempt ({1} expected). CheckNeedUpdateBackupServer = {2}", spentTime.ToShortString(), mCurRetry.ToShortString(), mayUpdateAccountInfo);
                    if (mayUpdateAccountInfo)
                    {
                        AccountExtensions.RefreshInformation(Global.Account, false);
                        needUpdateServerName = true;
                        mCurRetry = nextRetryTime;
                        if (mCurRetry >= kRetryPeriodMax)
                            mCurRetry = kRetryPeriodMax;
                        mTransactionTime = DateTime.UtcNow;
                    }
                }
                catch (UnableToRefreshAccountInfoException ex)
                {
                    // This failure reaches the caller; any other exception is logged and the
                    // method returns false.
                    mLog.Error(ex);
                    throw;
                }
                catch (Exception ex)
                {
                    // The step and the time are set only after RefreshInformation returns, so
                    // after a failure the next call may refresh at once.
                    mLog.Info(ex);
                }
                finally
                {
                    System.Threading.Monitor.Exit(mRetryLock);
                }
            }
            return needUpdateServerName;
        }

        /// <summary>
        /// Call it if we know, that current backup server is not accessible
        /// </summary>
        /// <returns>True if we really force server updating</returns>
        public override bool TryUpdateBackupServerName(string oldBackupServerName = null)
        {
            // Marked before the request, so that a success reported for the upload server alone
            // cannot reset the backoff while this server is still failing.
            mWebsInUse = mWebsInUse | Outdate.BackupServerName;
            // We want to be sure that some server is really dead, not just 1 service fault.
            if (RequestNewServer())
            {
                // BackupServerName prefers this value over the base name from now on.
                mBackupServerName = Global.Account.CurrentBackupServerName;
                mLog.Info("Using {0} as backup server", Global.Account.CurrentBackupServerName);
                return true;
            }

            // If we do not know the current backup server name - just return, that we did not change used url.
            return oldBackupServerName != null && !string.Equals(oldBackupServerName, BackupServerName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Call it if we know, that current upload server is not accessible
        /// </summary>
        /// <returns>True if we really force server updating</returns>
        public override bool TryUpdateUploadServerName()
        {
            mWebsInUse = mWebsInUse | Outdate.UploadServerName;
            // We want to be sure that some server is really dead, not just 1 web fault.
            if (RequestNewServer())
            {
                mUploadServerName = Global.Account.CurrentUploadServerName;
                mLog.Info("Using {0} as upload server", Global.Account.CurrentUploadServerName);
                return true;
            }
            return false;
        }

        public override void MarkConnectionToBackupServerAsSuccess()
        {
            RefreshOutdated(Outdate.BackupServerName);
        }

        public override void MarkConnectionToUploadServerAsSuccess()
        {
            RefreshOutdated(Outdate.UploadServerName);
        }

        private void RefreshOutdated(Outdate served)
        {
            lock (mRetryLock)
            {
                mWebsInUse = mWebsInUse & ~served;
                // The backoff returns to 30 s only once every server that was marked has connected
                // again.
                if (mWebsInUse == Outdate.None)
                    mCurRetry = kRetryPeriodStart;
            }
        }
    }
}
