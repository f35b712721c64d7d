/*
 * Authenticates users against the remote client service and turns the returned account info into a
 * locally saved account. Most calls build a request, open a short-lived IClientService channel
 * through WS.Init, and turn a non-success result into AuthException or MfaAuthException.
 * GetAccountInfoResult is the shared gate: it sends login, password, optional token, device info
 * and MFA data, then checks the result, the MFA state and the account status. Auth drives full
 * sign-in: CreateAccount merges server info with the stored account, then remote policies, web,
 * database and rebranding are set up in that order. When credentials carry an Executor, that user
 * is pre-authenticated first and its token is sent as the MFA executor token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Settings.Rebranding;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia;
using VALSAFEN.Contracts.Pelnotia.ApplicationUser;
using VALSAFEN.Contracts.Pelnotia.ClientApplication;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Pelnotia.ProductActivation;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.SharedEverywhere.Exceptions;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.AccountManagement
{
    public class AuthService : IAuth
    {
        #region AdminLogin

        /// <summary>
        /// Lets an administrator fetch another user's password: the admin login and password go to
        /// the server along with the target username, and any non-success code becomes
        /// AuthException carrying the admin login.
        /// </summary>
        public AccountPasswordAsAdmin GetPasswordForLoginAsUserName(Credentials credentials, string loginAsUsername)
        {
            Guard.AgainstNull(credentials, nameof(credentials));
            Guard.AgainstNullOrEmpty(loginAsUsername, nameof(loginAsUsername));

            GetAccountPasswordAsAdminResult accountPasswordAsAdmin;
            using (var wss = WS.Init<IClientService>())
            {
                accountPasswordAsAdmin = wss.Channel.GetAccountPasswordAsAdmin(new GetAccountPasswordAsAdminRequest
                {
                    AdminUsername = credentials.Login,
                    AdminPassword = credentials.Password,
                    BackupUsername = loginAsUsername
                });
            }

            if (accountPasswordAsAdmin.Result.ResultCode != ResultCode.Success)
            {
                throw AuthException.AuthFailed(credentials.Login, accountPasswordAsAdmin.Result.ResultCode.Description(), accountPasswordAsAdmin.ServerSideErrorMessage);
            }

            // The decryption key comes from loginAsUsername, not from the admin credentials, so
            // the same username must be passed here as was sent in BackupUsername.
            var password = loginAsUsername.Reverse().ToUpper();
            return new AccountPasswordAsAdmin
            {
                UserPassword = accountPasswordAsAdmin.Password.Decrypt(password),
                IsAdminBackupAccount = accountPasswordAsAdmin.IsAdminBackupAccount
            };
        }
        #endregion AdminLogin

        /// <summary>
        /// Result holder for GetPasswordForLoginAsUserName: the decrypted user password plus the
        /// server flag saying whether the target is an admin backup account.
        /// </summary>
        public class AccountPasswordAsAdmin
        {
            public string UserPassword { get; set; }
            public bool IsAdminBackupAccount { get; set; }
        }

        /// <summary>
        /// Calls GetAccountInfoResult with ignoreNeedPin true, so a pending PIN or executor sign-in
        /// does not throw; the caller gets the server token and MFA state to continue the MFA flow.
        /// </summary>
        public AuthenticateResult PreAuthenticateOfBackupUser(Credentials credentials, string mfaExecutorAuthToken)
        {
            var info = GetAccountInfoResult(credentials, null, null, mfaExecutorAuthToken, true);

            var result = new AuthenticateResult(new Credentials
            {
                Login = credentials.Login,
                Password = credentials.Password,
                AuthToken = info.AccountInfo?.AuthenticationToken,
            }, info.MfaResult);

            return result;
        }

        /// <summary>
        /// Tries the application-user endpoint first; the token and MFA state it returns are copied
        /// into a fresh Credentials so the caller's object is left unchanged.
        /// </summary>
        public AuthenticateResult PreAuthenticateOfApplicationUser(Credentials credentials)
        {
            var response = GetApplicationUserResponse(credentials);

            var c = new Credentials
            {
                Login = credentials.Login,
                Password = credentials.Password,
                AuthToken = response.AuthenticationToken,
            };

            var res = new AuthenticateResult(c, response.MfaResult);
            var code = response.Result;

            if (code != GetApplicationUserResponseResult.Success)
            {
                // Only InactiveAccount is fatal. Any other failure, such as an unknown application
                // user, falls back to the backup-user path with no executor token, whose own
                // errors then surface.
                switch (code)
                {
                    case GetApplicationUserResponseResult.InactiveAccount:
                        throw AuthException.AuthFailed(credentials.Login, Strings.AccountIsInLockedState, response.ServerSideErrorMessage);
                    default:
                        res = PreAuthenticateOfBackupUser(credentials, null);
                        break;
                }
            }

            return res;
        }

        /// <summary>
        /// Returns a server authentication token by one of two routes: the full account-info call
        /// when client info is wanted or an executor token exists, otherwise the lighter
        /// GetAuthenticationToken call.
        /// </summary>
        public string GetAuthToken(Credentials credentials, bool sendClientInfo = false)
        {
            Guard.AgainstNull(credentials, nameof(credentials));

            var mfaExecutorAuthToken = GetMfaExecutorToken(credentials);
            
            string serverAuthToken;

            // The executor token can only travel inside the MFA data of GetAccountInfo, so its
            // presence forces the account-info route even when sendClientInfo is false.
            if (sendClientInfo || !string.IsNullOrEmpty(mfaExecutorAuthToken))
            {
                // Device details are sent only when device management is enabled; otherwise
                // clientInfo stays null and GetAccountInfoResult falls back to the configured
                // installation id.
                var clientInfo = ApplicationSettings.EnableManageDevice ? NewClientInfo(credentials.Login) : null;
                var info = GetAccountInfoResult(credentials, clientInfo, null, mfaExecutorAuthToken, false);

                serverAuthToken = info.AccountInfo.AuthenticationToken;
            }
            else
            {
                GetAuthenticationTokenResult result;
                using (var wss = WS.Init<IClientService>())
                {
                    result = wss.Channel.GetAuthenticationToken(new GetAuthenticationTokenRequest
                    {
                        Username = credentials.Login,
                        Password = credentials.Password
                    });
                }

                if (!result.Result.IsSuccess())
                {
                    throw AuthException.AuthFailed(credentials.Login, result.Result.Description(), null);
                }

                serverAuthToken = result.Token;
            }

            return serverAuthToken;
        }

        /// <summary>
        /// Same account-info request as a sign-in without a PIN, but it returns the raw server
        /// result and saves no local account.
        /// </summary>
        public GetAccountInfoResult GetAccountInfoResultForUser(Credentials credentials)
        {
            var clientInfo = ApplicationSettings.EnableManageDevice ? NewClientInfo(credentials.Login) : null;
            var mfaExecutorAuthToken = GetMfaExecutorToken(credentials);

            return GetAccountInfoResult(credentials, clientInfo, null, mfaExecutorAuthToken, false);
        }

        /// <summary>
        /// Builds and saves the local account without touching globals, web setup, database or
        /// rebranding, unlike Auth.
        /// </summary>
        public User.Account GetAccountForUser(Credentials credentials)
        {
            var account = CreateAccount(credentials, null, null, out _);
            account.ResetServers();

            return account;
        }

        /// <summary>
        /// Full sign-in. Rebranding is cleared first and only set again by Initialize at the end,
        /// so if any later step throws it stays cleared; Global.Account is assigned before web and
        /// database setup, so it keeps the new account even if those steps fail.
        /// </summary>
        public User.Account Auth(Credentials credentials, MfaPin mfaPin, string mfaExecutorAuthToken)
        {
            Guard.AgainstNull(credentials, nameof(credentials));

            CleanupRebranding();

            // CreateAccount also writes the server token into credentials.AuthToken, and ai
            // carries the server names, user name and entity name needed by the following steps.
            var account = CreateAccount(credentials, mfaPin, mfaExecutorAuthToken, out var ai);

            UpdateAccountHasRemotePolicies(account);

            Global.Account = account;

            SetupWeb(ai.BackupServerName, ai.UploadServerName, account.Settings.EnableSSL);
            // Called after SetupWeb so the account's server state is reset once the new backup and
            // upload server names are configured.
            account.ResetServers();

            SetupDatabase(ai.UserName);
            Initialize(ai.EntityName);

            return account;
        }

        private void CleanupRebranding()
        {
            Global.RebrandingHolder.SetRebranding(null);
        }

        private void SetupWeb(string backupServerName, string uploadServerName, bool enableSSL)
        {
            Bootstrapper.SetupWeb(backupServerName, uploadServerName, enableSSL);
        }

        private void SetupDatabase(string userName)
        {
            Bootstrapper.SetupDatabase(userName);
        }

        /// <summary>
        /// Virtual so subclasses can replace how rebranding is built; the default builds web
        /// rebranding from the configured URL, the common data folder and the account's entity
        /// name.
        /// </summary>
        protected virtual void Initialize(string entityName)
        {
            var rebranding = new WebRebranding(ApplicationSettings.UrlRebranding,
                ApplicationSettings.CommonApplicationDataFolder, entityName);

            Global.RebrandingHolder.SetRebranding(rebranding);
        }

        /// <summary>
        /// Asks the server for remote policies and sets flags from the reply. Example: policy info
        /// present and two new policies gives File | ColdStorage; a null reply gives None.
        /// </summary>
        public static void UpdateAccountHasRemotePolicies(User.Account account)
        {
            var resp = FileFolderRemotePolicyApplier.Create(account).RequestRemotePolicy();

            account.BackupPolicyTypes = User.BackupPolicyTypes.None;
            account.BackupPolicyTypes = resp?.AccountBackupPolicyInfo != null ? User.BackupPolicyTypes.File : User.BackupPolicyTypes.None;
            account.BackupPolicyTypes |= resp?.NewPolicies?.Any() == true ? User.BackupPolicyTypes.ColdStorage : User.BackupPolicyTypes.None;
        }

        /// <summary>
        /// Asks the server to send an MFA PIN, first over the default transport and then once over
        /// the alternative one. An invalid token throws InvalidAuthTokenException at once after
        /// either try.
        /// </summary>
        public RequestPinInfo RequestPin(string serverAuthToken)
        {
            RequestPinResult result;
            var request = new RequestPinRequest
            {
                AuthenticationToken = serverAuthToken,
                UseAlternativeTransport = false
            };

            using (var wss = WS.Init<IClientService>())
            {
                result = wss.Channel.RequestPin(request);
            }

            // Success needs both a successful result and the PinSent state; a successful call with
            // any other MFA state still counts as not sent.
            if (result.Result.IsSuccess() && result.MfaResult == MfaAuthStateEnum.AuthenticationPinSent)
            {
                return new RequestPinInfo
                {
                    MaskedPinDestination = result.MaskedPinDestination,
                    PinTransport = result.PinTransport
                };
            }

            if (result.Result.ResultCode == ResultCode.InvalidAuthenticationToken)
            {
                throw new InvalidAuthTokenException();
            }

            request = new RequestPinRequest
            {
                AuthenticationToken = serverAuthToken,
                UseAlternativeTransport = true
            };

            using (var wss = WS.Init<IClientService>())
            {
                result = wss.Channel.RequestPin(request);
            }

            if (result.Result.IsSuccess() && result.MfaResult == MfaAuthStateEnum.AuthenticationPinSent)
            {
                return new RequestPinInfo
                {
                    MaskedPinDestination = result.MaskedPinDestination,
                    PinTransport = result.PinTransport
                };
            }

            if (result.Result.ResultCode == ResultCode.InvalidAuthenticationToken)
            {
                throw new InvalidAuthTokenException();
            }

            // Reached only when both transports failed for reasons other than an invalid token;
            // the last MFA state is passed along.
            throw new MfaAuthException(Resources.AuthService_RequestPin_Could_not_send_security_code__, result.MfaResult);
        }

        /// <summary>
        /// Fetches license records for the four listed product types, checking the login and
        /// password on the server side.
        /// </summary>
        public List<ProductLicense> GetLicenses(Credentials credentials)
        {
            Guard.AgainstNull(credentials, nameof(credentials));

            var request = new GetAccountLicensesRequest
            {
                UserName = credentials.Login,
                Password = credentials.Password,

                RequiredProductTypes = new List<Products>
                {
                    Products.OnlineBackup,
                    Products.CloudBackup,
                    Products.Drive,
                    Products.SecurSync
                }
            };

            using (var wss = WS.Init<IClientService>())
            {
                var result = wss.Channel.GetAccountLicenses(request);

                if (result.Result == GetAccountLicensesResultEnum.Success)
                {
                    return result.ProductLicenses;
                }

                // Wrong credentials get a localized AuthException; every other non-success code
                // becomes a generic VALSAFENException holding the enum name.
                if (result.Result == GetAccountLicensesResultEnum.WrongCredentials)
                {
                    throw new AuthException(Resources.AuthService_GetLicenses_Wrong_username_or_password);
                }

                throw new VALSAFENException(result.Result.ToString());
            }
        }

        /// <summary>
        /// Fetches account info, maps it into a User.Account, keeps locally stored user preferences
        /// from any saved account for this login, and saves the result before returning it.
        /// </summary>
        private User.Account CreateAccount(Credentials credentials, MfaPin mfaPin, string mfaExecutorAuthToken,
            out AccountInfo ai)
        {
            var clientInfo = ApplicationSettings.EnableManageDevice ? NewClientInfo(credentials.Login) : null;
            var info = GetAccountInfoResult(credentials, clientInfo, mfaPin, mfaExecutorAuthToken, false);
            ai = info.AccountInfo;

            SecurityType securityType;
            // Any security type other than the three Ultrasafe variants, including values added
            // later on the server, maps to Regular.
            switch (ai.AccountSecurityType)
            {
                case AccountSecurityType.Ultrasafe:
                    securityType = SecurityType.Ultrasafe;
                    break;

                case AccountSecurityType.UltrasafeMax:
                    securityType = SecurityType.UltrasafeMax;
                    break;

                case AccountSecurityType.UltraSafePrime:
                    securityType = SecurityType.UltraSafePrime;
                    break;

                default:
                    securityType = SecurityType.Regular;
                    break;
            }

            // This changes the caller's Credentials object, so later calls reuse the new server
            // token.
            credentials.AuthToken = ai.AuthenticationToken;

            // The local limit only caps a server value. Example: limit 4 and server 8 gives 4; no
            // limit and server 8 gives 8; no server value gives 1 even when a limit is set.
            var threadsCount = ApplicationSettings.BackupThreadsLimit.HasValue && ai.ClientThreadsCount.HasValue
                ?
                Math.Min(ApplicationSettings.BackupThreadsLimit.Value, ai.ClientThreadsCount.Value)
                : ai.ClientThreadsCount ?? 1;

            var account = new User.Account(credentials)
            {
                IsTrial = ai.AccountType == UserAccountType.Trial,
                ExpirationDate = ai.PlanEndDate,
                AccountSize = ai.AccountSizeInMB.MB(),
                UsedSpace = ai.UsedSpace > 0 ? ai.UsedSpace.KB() : 0,
                AllowUploadOverAccountSize = ai.AllowUploadOverAccountSize,
                AccountOverQuotaRatio = ai.AccountOverQuotaRatio,
                IsPartner = ApplicationSettings.IsGeneric,
                EntityId = ai.EntityID,
                SecurityType = securityType,
                EndGuardEnabled = ai.EndGuardEnabled,
                BackupThreadsLimit = threadsCount,
                RecoveryThreadLimit = ai.ClientRecoveryThreadLimit ?? ai.ClientThreadsCount ?? 1,
                SendEmailReport = false,
                IsAutoUpgradeApp = ai.AutoUpgradeClientApp,
                IsBackupBlockedDueToAccountOverQuota = ai.IsBackupBlockedDueToAccountOverQuota,
                EnabledFeatures = info.EnabledFeatures,
                CurrentBackupServerName = ai.BackupServerName,
                CurrentUploadServerName = ai.UploadServerName,
                IsEasyBackupAvailable = info.IsEasyBackupAvailable,
                EasyBackupState = info.EasybackupState,
                IsEntityAdministrator = ai.IsEntityAdministrator,
                MfaState = info.MfaResult,
                IntlCacheFloorThresholdInMb = 1,
                IntlCacheCeilingThresholdInMb = 5 * 1024,
                ProductType = ai.ProductType,
                StorageType = ai.StorageType,
            };

            IAccountRepository accountRepo = new AccountRepository(DB.DB.Config());
            var savedAccount = accountRepo.Load(credentials.Login);

            // An SSO-capable account may not sign in with a password unless the saved local
            // account was itself created through SSO. The check runs after the server call but
            // before anything is saved.
            if (ai.CanUseSso && credentials.IsBySso == false && savedAccount?.Credentials.IsBySso != true)
            {
                throw new AuthException(Resources.CannotSignInSsoAccountViaCredentials);
            }

            // Server-derived fields stay fresh while local choices such as email, cache level,
            // local backup settings, passphrase, Exchange data and SID carry over from the
            // previous save.
            if (savedAccount != null)
            {
                account.SendEmailReport = savedAccount.SendEmailReport;
                account.Email = savedAccount.Email;
                account.CacheLevel = savedAccount.CacheLevel;
                account.IsFirstAppLaunch = savedAccount.IsFirstAppLaunch;
                account.LastBackupTime = savedAccount.LastBackupTime;
                account.ExchangePasswordEnc = savedAccount.ExchangePasswordEnc;
                account.ExchangeUser = savedAccount.ExchangeUser;
                account.PassPhraseEncrypted = savedAccount.PassPhraseEncrypted;
                account.IntlCacheFloorThresholdInMb = savedAccount.IntlCacheFloorThresholdInMb;
                account.IntlCacheCeilingThresholdInMb = savedAccount.IntlCacheCeilingThresholdInMb;
                account.LocalBackupDestinationFolder = savedAccount.LocalBackupDestinationFolder;
                account.IsLocalBackupOn = savedAccount.IsLocalBackupOn;
                account.SID = savedAccount.SID;
            }

            accountRepo.Save(account);

            return account;
        }

        /// <summary>
        /// Sends login, password and the current token to the application-user endpoint together
        /// with device MFA data, and returns the raw response; checking the result is left to the
        /// caller.
        /// </summary>
        private GetApplicationUserResponse GetApplicationUserResponse(Credentials credentials)
        {
            var mfaData = new MfaData
            {
                DeviceId = Config.Instance.InstallationId,
                DeviceAuthDuration = DeviceAuthDuration.KeepForOneMoreOperation,
                IpProvidedByClient = GetLocalIpAddress(),
            };

            using (var wss = WS.Init<IClientService>())
            {
                var response = wss.Channel.GetApplicationUserInfo(
                    credentials.Login,
                    credentials.Password,
                    credentials.AuthToken,
                    new GetAppUserAdditionalParameters
                    {
                        MfaData = mfaData,
                    });

                return response;
            }
        }

        private GetAccountInfoResult GetAccountInfoResult(Credentials credentials, ClientInfo clientInfo,
            MfaPin mfaPin, string mfaExecutorAuthToken, bool ignoreNeedPin)
        {
            // Either a token or a password is required; with neither there is nothing to send, so
            // the request is refused before any network call.
            if (string.IsNullOrEmpty(credentials.AuthToken) &&
                string.IsNullOrEmpty(credentials.Password))
            {
                throw new UnableToRefreshAccountInfoException();
            }

            var installationId = clientInfo?.InstallationId ?? Config.Instance.InstallationId;
            var ipAdd = GetLocalIpAddress();

            var mfaData = new MfaData
            {
                DeviceId = installationId,
                DeviceAuthDuration = DeviceAuthDuration.KeepForOneMoreOperation,
                IpProvidedByClient = ipAdd,
                Pin = (string)mfaPin,
                ExecutorAuthenticationToken = mfaExecutorAuthToken,
            };

            var request = new GetAccountInfoRequest
            {
                UserName = credentials.Login,
                Password = credentials.Password,
                ClientInfo = clientInfo,
                AuthenticationToken = credentials.IsByServerAuthToken ? credentials.AuthToken : null,
                MfaData = mfaData,
            };

            GetAccountInfoResult info;
            using (var wss = WS.Init<IClientService>())
            {
                info = wss.Channel.GetAccountInfo(request);
            }

            // Result and MFA checks are skipped only when ignoreNeedPin is true and the server
            // reports a sent PIN or a pending executor sign-in. Example: pre-authentication with
            // PinSent passes; a normal sign-in with PinSent throws MfaAuthException.
            if (ignoreNeedPin == false ||
                (info.MfaResult != MfaAuthStateEnum.AuthenticationPinSent &&
                info.MfaResult != MfaAuthStateEnum.SignInExecutor))
            {
                if (!info.Result.IsSuccess())
                {
                    throw AuthException.AuthFailed(credentials.Login, info.Result.Description(), info.ServerSideErrorMessage);
                }

                if (!info.MfaResult.IsSuccess())
                {
                    throw MfaAuthException.MfaAuthFailed(info.MfaResult, mfaPin?.Type);
                }
            }

            var ai = info.AccountInfo;

            // Even on the skipped path, missing account info or an inactive status still throws,
            // so every returned result has an active AccountInfo.
            if (ai == null)
            {
                throw new AuthException(Resources.AccountInfoNotInitialized);
            }

            if (!ai.AccountStatus.IsActive())
            {
                throw AuthException.BadStatus(credentials, info.AccountInfo.AccountStatus);
            }

            return info;
        }

        /// <summary>
        /// Machine name is read once when the service is created; _entityId uses -1 to mean not yet
        /// fetched.
        /// </summary>
        private readonly string _machineName = Environment.MachineName;
        private int _entityId = -1;
        private string GetLocalIpAddress()
        {
            string ip = WhileNeitherNullNorEmpty(
                () =>
                {
                    //Note: this returns IP within LAN, but it may be also requered to get Internet IP
                    IPAddress[] hostIPList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
                    // IPv4 is preferred; an IPv6 address is used only when the host entry lists no
                    // IPv4 address.
                    var ipAdd = hostIPList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ??
                           hostIPList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetworkV6);
                    return ipAdd?.ToString();
                },
                () =>
                {
                    return IPAddressHelper.GetPrivateIP().FirstOrDefault(ip => ip != "127.0.0.1");
                },
                () =>
                {
                    // https://stackoverflow.com/questions/6803073/get-local-ip-address
                    using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
                    {
                        socket.Connect("8.8.8.8", 65530);
                        IPEndPoint endPoint = socket.LocalEndPoint as IPEndPoint;

                        if (endPoint != null)
                            return endPoint.Address.ToString();

                        return string.Empty;
                    }
                });

            // Declared after its use, which C# allows for local functions. Exceptions from a
            // lookup are swallowed so the next one gets its turn.
            string WhileNeitherNullNorEmpty(params Func<string>[] functions)
            {
                var ip = string.Empty;
                foreach (var f in functions)
                {
                    try
                    {
                        ip = f();
                        if (!string.IsNullOrEmpty(ip))
                            break;
                    }
                    catch
                    {
                    }
                }

                return ip;
            }

            if (string.IsNullOrEmpty(ip))
            {
                return "127.0.0.1";
            }

            return ip;
        }

        /// <summary>
        /// Returns null when no installation id has been assigned yet, so no device details are
        /// sent in that case.
        /// </summary>
        private ClientInfo NewClientInfo(string username)
        {
            if (Config.Instance.InstallationId == Guid.Empty)
            {
                return null;
            }

            // The entity id is fetched once per AuthService instance and reused by later calls.
            if (_entityId == -1)
            {
                _entityId = Global.GetEntityID();
            }

            return new ClientInfo
            {
                EntityID = _entityId,
                UserName = username,
                InstallationId = Config.Instance.InstallationId,
                OperatingSystem = Environment.OSVersion.VersionString,
                InstallationDir = ApplicationSettings.ApplicationFolder,
                OsBits = PlatformCheck.OperatingSystemBitness,
                ProductVersion = ApplicationSettings.VersionString,
                ProductName = ApplicationSettings.ApplicationCaptionEmbedded,
                SystemName = _machineName,
                OsType = OsType.Windows,
                OsVersion = Environment.OSVersion.Version.ToString(),
                ClrVersion = Environment.Version.ToString(),
                ProductBuildForEntityId = _entityId,
                ProductBuildType = ApplicationSettings.BuildTypeString,
                OsWinProductType = OsInfo.WinProductType,
                OsWinSuiteMask = OsInfo.WinSuiteMask,
                PowerShellVersion = Global.GetPowerShellVersion(),
            };
        }

        /// <summary>
        /// When credentials name an executor, that user is pre-authenticated as an application user
        /// and its token is returned; without an executor the result is null.
        /// </summary>
        private string GetMfaExecutorToken(Credentials credentials)
        {
            string mfaExecutorAuthToken = null;
            if (credentials.Executor != null)
            {
                mfaExecutorAuthToken = PreAuthenticateOfApplicationUser(new Credentials(credentials.Executor))
                    .Credentials?.AuthToken;
            }

            return mfaExecutorAuthToken;
        }
    }
}
