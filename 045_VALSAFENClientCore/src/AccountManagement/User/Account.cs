/*
 * Holds one signed-in user account: its credentials, quota and plan data, security type, and the
 * encryption key and server clients derived from them. Setting Credentials, which only the
 * constructors do, rebuilds the InfiniscaleServer and BackupServer clients. The BackupServer reads
 * credentials back through a CredentialsProvider wrapping this account, so token changes reach it.
 * Refresh copies a GetAccountInfoResult into the properties and persists the account size through
 * AccountRepository only when it changed. GetEncKey builds the encryption key lazily and caches it
 * in _enc until the security type, the passphrase or the attached private key changes.
 */
using System;
using System.Net;
using Operations.Logger;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery.Exceptions;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Secure.Container;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.SharedContext.Logging;
using VALSAFEN.SharedEverywhere;
using DorbeVex.ObraLio.Contracts;
using System.Threading;
using System.Diagnostics;
using static VALSAFEN.Client.Core.Web.WS;
using static System.Context;
using static VALSAFEN.Client.Core.AccountManagement.CacheLevel;
using AccountDB = VALSAFEN.Client.Core.DB.DB;

namespace VALSAFEN.Client.Core.AccountManagement.User
{
    [DebuggerDisplay("{Login}")]
    public class Account : Logged, IAccountSettings, ICredentialsProvider
    {
        private long _accountSize;
        private Credentials _credentials;
        private string _passwordEncForWeb;
        private IUserSettings _settings;
        private int _backupThreadsLimit;
        private long _usedSpace;
        private SecurityType _securityType;
        /// <summary>
        /// Copy made by AttachUnlockedKekPriv; handed to PrimeEnvelopeEncKey when an UltraSafePrime
        /// key is built.
        /// </summary>
        private byte[] _unlockedKekPriv;
        /// <summary>
        /// Cached encryption key; null means the next GetEncKey call rebuilds it.
        /// </summary>
        private IEncKey _enc;
        private string _passPhraseEncrypted;
        private IInfiniscaleServer _infiniscaleServer;
        private IBackupServer _backupServer;
        private int _recoveryThreadLimit;
        private EnabledFeatures _enabledFeatures;
        private string _machineName;

        private AccountRepository _accountRepository;
        /// <summary>
        /// Created on first use, so constructing an Account does not open the database until
        /// Refresh, ReloadSettings or a backupset query needs it.
        /// </summary>
        private AccountRepository AccountRepository => _accountRepository ?? (_accountRepository = new AccountRepository(AccountDB.Config()));

        /// <summary>
        /// Bounds and default for the floor and ceiling threshold properties below; those
        /// auto-property setters accept any value themselves.
        /// </summary>
        public const long IntlCacheThresholdMin = 1;
        public const long IntlCacheThresholdMax = 99999;
        public const long IntlCacheCeilingThresholdDefault = 5120;

        public long IntlCacheFloorThresholdInMb { get; set; }
        public long IntlCacheCeilingThresholdInMb { get; set; }

        /// <summary>
        /// Shared defaults for both public constructors, which chain to this one before assigning
        /// Credentials.
        /// </summary>
        private Account()
        {
            CacheLevel = Intelligent;
            // Email reports start enabled only when the build allows them and the application is
            // not in silent mode.
            SendEmailReport = BuildSettings.BackupReportsEnabled && !Global.IsSilentMode;
            IsFirstAppLaunch = true;
        }

        public Account(string login, string password = null) : this()
        {
            System.Guard.AgainstNullOrEmpty(login, nameof(login));
            // Assigning through the Credentials setter also creates both server clients, so the
            // account can talk to the servers right after construction.
            Credentials = new Credentials { Login = login, Password = password };
        }

        public Account(Credentials credentials) : this()
        {
            System.Guard.AgainstNull(credentials, nameof(credentials));
            Credentials = credentials;
        }

        /// <summary>
        /// Overwrites the server-derived state from one account-info response. Of these values,
        /// only the account size is written to the database by this method.
        /// </summary>
        public virtual void Refresh(GetAccountInfoResult accountInfoResult)
        {
            var accountInfo = accountInfoResult.AccountInfo;

            // Written to the field directly, bypassing the AccountSize setter's negative check.
            var newAccountSize = accountInfo.AccountSizeInMB.MB();
            var isAccountSizeChanged = _accountSize != newAccountSize;
            _accountSize = newAccountSize;
            IsTrial = accountInfo.AccountType == UserAccountType.Trial;
            ExpirationDate = accountInfo.PlanEndDate;
            // Zero or negative used space from the server becomes 0; positive values are converted
            // with KB().
            _usedSpace = accountInfo.UsedSpace > 0 ? accountInfo.UsedSpace.KB() : 0;
            // Mutates the shared Credentials object, so the CredentialsProvider inside
            // BackupServer sees the new token without a server reset.
            Credentials.AuthToken = accountInfo.AuthenticationToken;
            AllowUploadOverAccountSize = accountInfo.AllowUploadOverAccountSize;
            EnabledFeatures = accountInfoResult.EnabledFeatures;
            CurrentBackupServerName = accountInfo.BackupServerName;
            CurrentUploadServerName = accountInfo.UploadServerName;
            IsEasyBackupAvailable = accountInfoResult.IsEasyBackupAvailable;
            EasyBackupState = accountInfoResult.EasybackupState;
            MfaState = accountInfoResult.MfaResult;
            IsBackupBlockedDueToAccountOverQuota = accountInfo.IsBackupBlockedDueToAccountOverQuota;
            AccountOverQuotaRatio = accountInfo.AccountOverQuotaRatio;
            StorageType = accountInfo.StorageType;
            var securityType = InfiniscaleAccount.ToSecurityType(accountInfo.AccountSecurityType);
            // Compared first because the SecurityType setter always clears the cached key and
            // raises SecureTypeChanged, even when the value is the same.
            if (securityType != _securityType)
            {
                SecurityType = securityType;
            }

            if (isAccountSizeChanged)
            {
                // need to save to database
                AccountRepository.SetAccountSpace(_accountSize, Login);
            }
        }

        /// <summary>
        /// The lock serializes renewals; the stopwatch measures the time since the last successful
        /// one.
        /// </summary>
        private readonly object _syncObject = new object();
        private readonly System.Diagnostics.Stopwatch _tokenRenewSw = new System.Diagnostics.Stopwatch();

        public void RenewAuthToken()
        {
            Log.Info("Renew auth token.");
            lock (_syncObject)
            {
                Log.Debug("Previous token renew was {0} ago", _tokenRenewSw.Elapsed);
                // The first call, with the stopwatch not yet started, always renews; later calls
                // renew only after more than 20 s. Example: two requests hit an expired token at
                // once. The first thread renews and restarts the stopwatch, and the second then
                // sees Elapsed under 20 s and returns, using the new token.
                if (!_tokenRenewSw.IsRunning || _tokenRenewSw.Elapsed > TimeSpan.FromSeconds(20))
                {
                    // Server-auth-token credentials get their token from
                    // WaitingForRenewServerAuthTokenEvent for this login; all others get a new one
                    // from a fresh IAuth built from the stored credentials.
                    if (Credentials.IsByServerAuthToken)
                    {
                        var authToken = WaitingForRenewServerAuthTokenEvent.Request(Credentials.Login);
                        Credentials.AuthToken = authToken;
                    }
                    else
                    {
                        var newToken = Global.AuthServiceFactory.Create().GetAuthToken(Credentials, true);
                        Log.Debug("Auth service returned a new token");
                        Credentials.AuthToken = newToken;
                    }
                    // Restarted only after a token was obtained; if either request throws, the
                    // stopwatch keeps its old state and the next call tries again.
                    _tokenRenewSw.Restart();
                }
            }
        }

        /// <summary>
        /// The server is updated first, so a failing call leaves the local password untouched.
        /// Clearing the cache makes PasswordEncForWeb encrypt the new password on its next read.
        /// </summary>
        public void ChangePassword(string newPassword)
        {
            InfiniscaleServer.ChangePassword(newPassword, CancellationToken.None);
            Credentials.Password = newPassword;
            _passwordEncForWeb = null;
        }

        /// <summary>
        /// Starts with an empty handler so the SecurityType setter can raise it without a null
        /// check; the sender passed is null.
        /// </summary>
        public event EventHandler SecureTypeChanged = (a, c) => { };

        /// <summary>
        /// Example: with AccountSize 10 GB and AllowUploadOverAccountSize false, a 12 GB size
        /// returns false, while exactly 10 GB is allowed.
        /// </summary>
        public bool CanBackupSize(long size) => AllowUploadOverAccountSize || size <= _accountSize;

        public string AuthToken => Credentials.AuthToken;

        public bool HasConfiguredExchangeBackupset => AccountRepository.HasConfiguredExchangeBackupset(Login);

        public bool HasConfiguredMsSqlBackupset => AccountRepository.HasConfiguredMsSqlBackupset(Login);

        public EnabledFeatures EnabledFeatures
        {
            // A null field yields EnabledFeatures.DisableAll() instead of null.
            get => _enabledFeatures ?? EnabledFeatures.DisableAll();
            set
            {
                _enabledFeatures = value;
            }
        }

        public long AccountSize
        {
            get => _accountSize;
            set
            {
                if (value < 0) throw new ArgumentException("accountSize cannot be negative");
                _accountSize = value;
            }
        }

        public string Login => Credentials.Login;

        public string Password => Credentials.Password;

        /// <summary>
        /// Encrypted lazily with WebCryptoService and cached. The Credentials setter and
        /// ChangePassword clear the cache so it follows the current password, and an empty cached
        /// value is recomputed too.
        /// </summary>
        public string PasswordEncForWeb
        {
            get
            {
                if (_passwordEncForWeb.IsNullOrEmpty())
                {
                    _passwordEncForWeb = new AppServices.WebCryptoService(Binding).EncryptString(Password);
                }
                return _passwordEncForWeb;
            }
        }

        public StorageType StorageType { get; set; }

        public bool SendEmailReport { get; set; }

        public string Email { get; set; }

        public bool HasEmail => !string.IsNullOrEmpty(Email);

        public string[] Emails => HasEmail ? Email.Split(new char[] { ';', ' ', ',' }, StringSplitOptions.RemoveEmptyEntries) : System.Array.Empty<string>();

        public long UsedSpace
        {
            get => _usedSpace;
            set
            {
                if (value < 0) throw new ArgumentException("usedSpace cannot be negative");
                _usedSpace = value;
            }
        }

        public CacheLevel CacheLevel { get; set; }

        public bool IsFirstAppLaunch { get; set; }
        /// <summary>
        /// True -- if it is a trial account, FALSE -- if it is a paid account
        /// </summary>
        public bool IsTrial { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this user is admin for this Entity.
        /// </summary>
        public bool IsEntityAdministrator { get; set; }
        /// <summary>
        /// _credentials is assigned before ResetServers because the new clients, and the
        /// CredentialsProvider built for them, read Credentials from this account.
        /// </summary>
        public Credentials Credentials
        {
            get => _credentials;
            private set
            {
                _credentials = value;
                _passwordEncForWeb = null;
                ResetServers();
            }
        }

        public DateTime ExpirationDate { get; set; }

        public DateTime LastBackupTime { get; set; }

        /// <summary>
        /// Loaded for the login on first access; ReloadSettings replaces the cached instance.
        /// </summary>
        public IUserSettings Settings => _settings ?? (_settings = UserSettings.Load(Login));

        public bool AllowUploadOverAccountSize { get; set; }

        public double? AccountOverQuotaRatio { get; set; }

        public bool IsPartner { get; set; }

        public int BackupThreadsLimit
        {
            get => _backupThreadsLimit;
            // The guard rejects zero and negative limits, and its returned value is stored.
            set => _backupThreadsLimit = Guard.AgainstLessOrEqualsZerro(value, nameof(BackupThreadsLimit));
        }

        public int RecoveryThreadLimit
        {
            get => _recoveryThreadLimit;
            set
            {
                Guard.AgainstLessOrEqualsZerro(value, nameof(RecoveryThreadLimit));
                _recoveryThreadLimit = value;
            }
        }

        public string ExchangeUser { get; set; }

        /// <summary>
        /// Only the protected form is kept, in ExchangePasswordEnc; each read unprotects it again,
        /// and null maps to null in both directions.
        /// </summary>
        public string ExchangePassword
        {
            get => ExchangePasswordEnc != null ? ProtectString.Unprotect(ExchangePasswordEnc) : null;

            set => ExchangePasswordEnc = value == null ? null : ProtectString.Protect(value);
        }

        public int EntityId { get; set; }

        public bool EndGuardEnabled { get; set; }
        public string ExchangePasswordEnc { get; set; }

        public SecurityType SecurityType
        {
            get => _securityType;
            set
            {
                _securityType = value;
                _enc = null;
                SecureTypeChanged(null, EventArgs.Empty);
            }
        }

        public string PassPhraseEncrypted
        {
            get => _passPhraseEncrypted;
            // A new passphrase invalidates the cached key, so the next GetEncKey uses it.
            set
            {
                _passPhraseEncrypted = value;
                _enc = null;
            }
        }

        /// <summary>The Prime endpoint's public key (Base64) from the key envelope; null without one.</summary>
        public string PublicKey => PrimeKeyEnvelope.TryParse(_passPhraseEncrypted, out var envelope) ? envelope.PublicKey : null;

        public bool IsLocalBackupOn { get; set; }

        public string LocalBackupDestinationFolder { get; set; }
        public BackupPolicyTypes BackupPolicyTypes { get; set; }
        public string SID { get; set; }

        public DateTime LastCleanUp { get; set; }
        public byte[] CleanupFilesPointer { get; set; }
        public byte[] CleanupDeltasPointer { get; set; }
        public byte[] CleanupSharedFilesPointer { get; set; }

        public IBackupServer BackupServer
        {
            get => _backupServer;
            set => _backupServer = Guard.AgainstNull(value, nameof(BackupServer));
        }

        public IInfiniscaleServer InfiniscaleServer
        {
            get => _infiniscaleServer;
            set => _infiniscaleServer = Guard.AgainstNull(value, nameof(InfiniscaleServer));
        }

        public bool IsBackupBlockedDueToAccountOverQuota { get; set; }

        /// <summary>
        /// Does nothing when the type is unchanged, and a blank passphrase becomes null. The new
        /// key's secret hash is sent to the server before any local state changes, so a failing
        /// server call leaves SecurityType and PassPhraseEncrypted as they were.
        /// </summary>
        public void ChangeAccountType(SecurityType aType, string passPhrase)
        {
            if (_securityType == aType) return;
            var passPhraseEncrypted = string.IsNullOrWhiteSpace(passPhrase)
                                          ? null
                                          : ProtectString.Protect(passPhrase);
            var newEncKey = NewEncKey(aType, passPhraseEncrypted).GetSecretHash();
            InfiniscaleServer.ChangeSecureType(aType, newEncKey, CancellationToken.None);
            SecurityType = aType;
            PassPhraseEncrypted = passPhraseEncrypted;
            _enc = null;
        }

        /// <summary>
        /// Keeps a copy of the Prime endpoint's unlocked private key (the key-encryption key) for
        /// this session; the caller may wipe its own array afterwards. The encryption key is rebuilt.
        /// </summary>
        public void AttachUnlockedKekPriv(byte[] privateKey)
        {
            Guard.AgainstNull(privateKey, nameof(privateKey));
            _unlockedKekPriv = (byte[])privateKey.Clone();
            _enc = null;
        }

        /// <summary>
        /// Cached until SecurityType, PassPhraseEncrypted, AttachUnlockedKekPriv or
        /// ChangeAccountType clears it.
        /// </summary>
        public virtual IEncKey GetEncKey() => _enc ?? (_enc = NewEncKey(_securityType, _passPhraseEncrypted));

        /// <summary>
        /// Only UltrasafeMax uses a local key built from the passphrase, and UltraSafePrime the key
        /// envelope with the attached private key. Every other type uses the backup server's key. A missing passphrase is rethrown as a SystemException with a
        /// localized message.
        /// </summary>
        private IEncKey NewEncKey(SecurityType accType, string keyEncrypted)
        {
            try
            {
                if (accType == SecurityType.UltrasafeMax)
                {
                    return ToLocalized(new LocalEncKey(InfiniscaleServer, _credentials.Login, keyEncrypted));
                }
                if (accType == SecurityType.UltraSafePrime)
                {
                    // Needs PublicKey. Without a parsable envelope it is null, and
                    // Convert.FromBase64String then throws ArgumentNullException, which this catch
                    // does not handle.
                    return new PrimeEnvelopeEncKey(Convert.FromBase64String(PublicKey), _unlockedKekPriv, new P256EciesEncapsulator());
                }
            }
            catch (PassPhraseNotProvidedException)
            {
                throw new SystemException(Properties.Resources.LocalEncKey_LocalEncKey__passphrase__is_required_for_this_account_type_);
            }
            return new RemoteEncKey(BackupServer);
        }

        /// <summary>
        /// Sizes of 98 TB or more, as converted by TB(), count as unlimited; for example 100 TB
        /// counts, 97 TB does not.
        /// </summary>
        public bool IsUnlimited => AccountSize >= 98L.TB();

        public bool AlreadyAskedToChangeAccount { get; set; }

        /// <summary>
        /// Builds a separate local key from the given secret and asks it for the secret, leaving
        /// _enc and PassPhraseEncrypted unchanged. Exceptions from GetSecret propagate, except
        /// PassPhraseNotProvidedException, which becomes a SystemException with the localized
        /// message.
        /// </summary>
        public void VerifyPassPhrase(string encryptedSecret)
        {
            Guard.AgainstNullOrEmpty(encryptedSecret, nameof(encryptedSecret));
            try
            {
                ToLocalized(new LocalEncKey(InfiniscaleServer, Login, encryptedSecret))
                .GetSecret(CancellationToken.None);
            }
            catch (PassPhraseNotProvidedException)
            {
                throw new SystemException(Properties.Resources.LocalEncKey_LocalEncKey__passphrase__is_required_for_this_account_type_);
            }
        }

        /// <summary>
        /// Replaces both server clients for the current credentials and records the machine name.
        /// The BackupServer gets a CredentialsProvider over this account rather than the
        /// Credentials object, and both clients get WebRequest.DefaultWebProxy.
        /// </summary>
        public void ResetServers()
        {
            InfiniscaleServer = new InfiniscaleServer(Credentials, null);

            _machineName = Environment.MachineName;
            ICredentialsProvider credentialsProvider = new CredentialsProvider(this);
            BackupServer = new BackupServer(credentialsProvider, _machineName, null);

            var proxy = WebRequest.DefaultWebProxy;
            BackupServer.Proxy = proxy;
            InfiniscaleServer.Proxy = proxy;
        }

        /// <summary>
        /// Wraps the passphrase-based keys in LocalEncKeyLocalized.
        /// </summary>
        private IEncKey ToLocalized(IEncKey key) => new LocalEncKeyLocalized(key);

        public bool IsAutoUpgradeApp { get; set; }

        public string CurrentBackupServerName { get; set; }
        public string CurrentUploadServerName { get; set; }
        public bool IsEasyBackupAvailable { get; set; }
        public EasyBackupState EasyBackupState { get; set; }

        /// <summary>
        /// Replaces the cached settings, then lets AccountRepository.ReLoad update this instance.
        /// </summary>
        public void ReloadSettings()
        {
            _settings = UserSettings.Load(Login);
            AccountRepository.ReLoad(this);
        }

        public MfaAuthStateEnum MfaState { get; set; }
        public ProductType ProductType { get; set; }
    }
}
