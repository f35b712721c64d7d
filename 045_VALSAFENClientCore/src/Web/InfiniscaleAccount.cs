/*
 * Builds a client account from the server's account-info result and keeps the shared credentials
 * and server that later calls use. Instances come only from FromAccountInfoResult, which fills the
 * properties and then derives AccountLimit from the size and over-quota ratio. The auth token
 * lives inside the Credentials object, so a renewal through RenewAuthToken is seen by every holder
 * of that object. Renewal is serialized by a lock and throttled by a stopwatch, so several callers
 * asking at once cause one fetch.
 */
#region Usings

using System;
using System.Diagnostics;
using System.Threading;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Secure;
using DorbeVex.ObraLio.Contracts;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

#endregion

namespace VALSAFEN.Client.Core.Web
{
    public sealed class InfiniscaleAccount : Logged, IInfiniscaleAccount, ICredentialsProvider
    {
        private readonly IInfiniscaleServer _infiniscaleServer;
        /// <summary>
        /// Measures time since the last successful renewal. It is not running before the first one,
        /// so the first call always fetches.
        /// </summary>
        private readonly Stopwatch _tokenRenewSw = new Stopwatch();
        private readonly Credentials _credentials;
        /// <summary>
        /// Calls that come less than 20 seconds after a renewal leave the token unchanged.
        /// </summary>
        private readonly TimeSpan _minTokenUpdateInterval = TimeSpan.FromSeconds(20);
        private readonly object _syncObject = new object();

        #region Constructors

        /// <summary>
        /// Private, so accounts are built only through the factory below.
        /// </summary>
        private InfiniscaleAccount(IInfiniscaleServer infiniscaleServer, Credentials credentials)
        {
            _infiniscaleServer = infiniscaleServer;
            _credentials = credentials;
        }

        /// <summary>
        /// The three UltraSafe variants map one to one, and any other value, including unknown
        /// ones, falls back to Regular.
        /// </summary>
        public static SecurityType ToSecurityType(AccountSecurityType accountSecurityType)
        {
            switch (accountSecurityType)
            {
                case AccountSecurityType.UltraSafe:
                    return SecurityType.Ultrasafe;
                case AccountSecurityType.UltraSafeMax:
                    return SecurityType.UltrasafeMax;
                case AccountSecurityType.UltraSafePrime:
                    return SecurityType.UltraSafePrime;
                default:
                    return SecurityType.Regular;
            }
        }

        internal static InfiniscaleAccount FromAccountInfoResult(IInfiniscaleServer infiniscaleServer, GetAccountInfoResult accountInfoResult, string encryptedPassword, string decryptedPassword)
        {
            // Each guard throws before any work is done, so both passwords must be non-empty.
            Guard.AgainstNull(infiniscaleServer, nameof(infiniscaleServer));
            Guard.AgainstNull(accountInfoResult, nameof(accountInfoResult));
            Guard.AgainstNullOrEmpty(encryptedPassword, nameof(encryptedPassword));
            Guard.AgainstNullOrEmpty(decryptedPassword, nameof(decryptedPassword));

            var accountInfo = accountInfoResult.AccountInfo;
            // Falls back to 4 when the server sends no value or a non-positive one: null, 0 or -2
            // give 4, while 8 gives 8.
            int clientThreadsCount = 4;
            if (accountInfo.ClientThreadsCount.HasValue)
            {
                if (accountInfo.ClientThreadsCount.Value > 0)
                {
                    clientThreadsCount = accountInfo.ClientThreadsCount.Value;
                }
            }

            // The credentials hold the decrypted password, and the encrypted form is kept
            // separately in EncryptedPassword.
            var credentials = new Credentials { Login = accountInfo.UserName, Password = decryptedPassword, AuthToken = accountInfo.AuthenticationToken };
            // Size converts megabytes to bytes with long arithmetic, for example 500 gives
            // 524,288,000. Used space is multiplied by 1024 only once, and a zero or negative
            // value is stored as 0.
            var account = new InfiniscaleAccount(infiniscaleServer, credentials)
            {
                IsTrial = accountInfo.AccountType == UserAccountType.Trial,
                PlanStartDate = accountInfo.PlanStartDate,
                PlanEndDate = accountInfo.PlanEndDate,
                AccountSize = accountInfo.AccountSizeInMB * 1024L * 1024L,
                UsedSpace = accountInfo.UsedSpace > 0 ? (accountInfo.UsedSpace * 1024L) : 0,
                AccountOverQuotaRatio = accountInfo.AccountOverQuotaRatio,
                AllowUploadOverAccountSize = accountInfo.AllowUploadOverAccountSize,
                IsBackupBlockedDueToAccountOverQuota = accountInfo.IsBackupBlockedDueToAccountOverQuota,
                EntityId = accountInfo.EntityID,
                EndGuardEnabled = accountInfo.EndGuardEnabled,
                DeleteBackupDataEnabled = accountInfo.DeleteBackupDataEnabled,
                ClientThreadsCount = clientThreadsCount,
                SecurityType = ToSecurityType(accountInfo.AccountSecurityType),
                BackupServerName = accountInfo.BackupServerName,
                UploadServerName = accountInfo.UploadServerName,
                AccountStatus = accountInfo.AccountStatus,
                EncryptedPassword = encryptedPassword,
                MfaState = accountInfoResult.MfaResult,
            };
            // This runs after the initializer because it reads AccountSize. The cast truncates, so
            // a size of 1,000,000 with ratio 1.15 gives 1,150,000, and a missing ratio makes the
            // limit equal the size.
            if (account.AccountOverQuotaRatio.HasValue)
            {
                account.AccountLimit = (long)(account.AccountSize * account.AccountOverQuotaRatio.Value);
            }
            else
            {
                account.AccountLimit = account.AccountSize;
            }
            return account;
        }

        #endregion

        #region Properties

        public IInfiniscaleServer InfiniscaleServer
        {
            get { return _infiniscaleServer; }
        }

        /// <summary>
        /// Read through the shared Credentials, so it returns the latest renewed token.
        /// </summary>
        public string AuthToken
        {
            get { return Credentials.AuthToken; }
        }

        public bool IsTrial { get; set; }

        public DateTime PlanStartDate { get; set; }

        public DateTime PlanEndDate { get; set; }

        /// <summary>
        /// Set only by the factory, together with AccountLimit and AccountOverQuotaRatio, so the
        /// three stay consistent.
        /// </summary>
        public long AccountSize { get; private set; }

        public long AccountLimit { get; private set; }

        public long UsedSpace { get; set; }

        public double? AccountOverQuotaRatio { get; private set; }

        public bool AllowUploadOverAccountSize { get; set; }

        public bool IsBackupBlockedDueToAccountOverQuota { get; set; }
        public int EntityId { get; set; }

        public SecurityType SecurityType { get; set; }

        public bool EndGuardEnabled { get; set; }

        public bool DeleteBackupDataEnabled { get; set; }

        public int ClientThreadsCount { get; set; }

        public string Login
        {
            get { return Credentials.Login; }
        }

        public string BackupServerName { get; set; }

        public string UploadServerName { get; set; }

        public UserAccountStatus AccountStatus { get; set; }

        public string EncryptedPassword { get; set; }
        public string Password
        {
            get { return Credentials.Password; }
        }

        public MfaAuthStateEnum MfaState { get; set; }

        /// <summary>
        /// Always returns the same instance, which RenewAuthToken updates in place.
        /// </summary>
        public Credentials Credentials
        {
            get
            {
                return _credentials;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The log line runs before the lock, even when the throttle skips renewal. For a
        /// server-issued token, the new one is requested through an event keyed by login. Otherwise
        /// it is fetched from the server with no cancellation. The stopwatch restarts only after
        /// the token is stored, so if the fetch throws, the next call tries again at once.
        /// </summary>
        public void RenewAuthToken()
        {
            Log.Info("Updating auth token.");
            lock(_syncObject)
            {
                if(!_tokenRenewSw.IsRunning || (_tokenRenewSw.Elapsed > _minTokenUpdateInterval))
                {
                    string authToken;
                    if (Credentials.IsByServerAuthToken)
                    {
                        authToken = WaitingForRenewServerAuthTokenEvent.Request(Credentials.Login);
                    }
                    else
                    {
                        authToken = InfiniscaleServer.GetAuthToken(CancellationToken.None);
                    }
                    Credentials.AuthToken = authToken;
                    _tokenRenewSw.Restart();
                }
            }
        }

        #endregion
    }
}
