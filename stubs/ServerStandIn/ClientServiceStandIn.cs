// Stand-in for the vendor's account web API (IClientService, /WebAPI/ClientService/ClientService.asmx):
// sign-in against the stored password (a plan past its end reported expired), account info pointing the backup and upload hosts at this
// stand-in, trial sign-up, commercial sign-up (unpaid unless a test accepts the payment), no licences,
// activations recorded, backup policies assigned by a test, encryption-key check, accounts created by an entity's generation token, image-stream and bare-metal settings kept as saved. Operations the client does not call are not supported.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;
using VALSAFEN.Contracts.Pelnotia.ProductActivation;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Pelnotia.ImageStream;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Stubs.ServerStandIn
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ClientServiceStandIn : IClientService
    {
        private const int TrialDays = 30;
        private const long AccountSizeInMB = 10 * 1024;
        private readonly StandIn _host;

        public ClientServiceStandIn(StandIn host)
        {
            _host = host;
        }

        public MethodResult CreateTrialAccount(string firstName, string userName, string password, string email, string customerTypeCode, bool isUltraSafe, string secretQuestion, string answer, string referralCode, string phoneNumber)
        {
            var code = _host.CreateAccount(userName, password, firstName, email, isUltraSafe, true);
            return new MethodResult { Result = (int)code };
        }

        public ResultCode Authenticate(string userName, string password, out UserAccountStatus accountStatus, out string backupServerName)
        {
            var account = _host.Store.SignIn(userName, password, null);
            accountStatus = UserAccountStatus.Active;
            backupServerName = account == null ? null : _host.BackupHost;
            return account == null ? ResultCode.InvalidUserNameOrPassword : ResultCode.Success;
        }

        public GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest request)
        {
            var account = _host.Store.SignIn(request.UserName, request.Password, request.AuthenticationToken);
            if (account == null)
                return new GetAccountInfoResult { Result = GetAccountInfoResultEnum.InvalidUserNameOrPassword };
            long usedKb = _host.Store.Read(d => d.Files.Where(f => f.UserName == account.UserName && !f.Deleted)
                .SelectMany(f => f.Versions).Sum(v => v.Size)) / 1024;
            // A plan whose end has passed is reported expired, as the vendor's server does.
            DateTime planEnd = account.SignupDate.AddDays(account.IsTrial ? TrialDays : 365);
            return new GetAccountInfoResult
            {
                Result = GetAccountInfoResultEnum.Success,
                MfaResult = MfaAuthStateEnum.NotUsed,
                EnabledFeatures = account.Features,
                AccountInfo = new AccountInfo
                {
                    UserName = account.UserName,
                    FirstName = account.FirstName,
                    Email = account.Email,
                    EntityID = account.EntityId,
                    EntityName = "StandIn Entity",
                    AccountStatus = planEnd < DateTime.UtcNow ? UserAccountStatus.Expired : UserAccountStatus.Active,
                    AccountType = account.IsTrial ? UserAccountType.Trial : UserAccountType.Commercial,
                    PaymentFrequency = PaymentFrequency.Annual,
                    AccountSecurityType = account.SecurityType != AccountSecurityType.Undefined ? account.SecurityType : account.IsUltraSafe ? AccountSecurityType.UltraSafe : AccountSecurityType.Regular,
                    SignupDate = account.SignupDate,
                    TrialDays = TrialDays,
                    PlanStartDate = account.SignupDate,
                    PlanEndDate = planEnd,
                    AccountSizeInMB = AccountSizeInMB,
                    UsedSpace = usedKb,
                    StorageType = (StorageType)account.StorageType,
                    BackupServerName = _host.BackupHost,
                    UploadServerName = StandIn.UploadHost,
                    AuthenticationToken = account.Token,
                    AuthenticationTokenValidForTicks = TimeSpan.FromHours(1).Ticks,
                    DeleteBackupDataEnabled = true
                }
            };
        }

        public MethodResult ChangeAccountPassword(string userName, string password, string newPassword)
        {
            if (_host.Store.SignIn(userName, password, null) == null)
                return new MethodResult { Result = (int)ResultCode.InvalidUserNameOrPassword };
            _host.Store.Change(d => d.Accounts.First(a => a.UserName == userName).Password = newPassword);
            return new MethodResult { Result = (int)ResultCode.Success };
        }

        /// <summary>
        /// No licence is ever held.
        /// </summary>
        public GetAccountLicensesResult GetAccountLicenses(GetAccountLicensesRequest request)
        {
            return new GetAccountLicensesResult { Result = GetAccountLicensesResultEnum.Success };
        }

        /// <summary>
        /// Refused as unpaid unless a test has accepted this user's payment (StandIn.AcceptPayment).
        /// </summary>
        public CreateAccountResult CreateAccount(CreateAccountRequest request)
        {
            if (!_host.IsPaymentAccepted(request.Username))
                return new CreateAccountResult { Result = (int)ResultCode.PaymentFailed, Message = "Payment not accepted." };
            var code = _host.CreateAccount(request.Username, request.Password, request.FullName, request.Email, request.IsUltraSafe, false);
            return new CreateAccountResult { Result = (int)code };
        }

        public AddProductActivationResult AddProductActivation(AddProductActivationRequest request)
        {
            _host.Store.Record("Activation", request.UserName,
                string.Join(";", request.ProductName, request.ProductVersion, request.SystemName, request.InstallationId, request.LicenseKey));
            return AddProductActivationResult.Success;
        }

        public GetAuthenticationTokenResult GetAuthenticationToken(GetAuthenticationTokenRequest request)
        {
            var account = _host.Store.SignIn(request.Username, request.Password, null);
            return account == null
                ? new GetAuthenticationTokenResult { Result = GetAccountInfoResultEnum.InvalidUserNameOrPassword }
                : new GetAuthenticationTokenResult { Result = GetAccountInfoResultEnum.Success, Token = account.Token };
        }

        /// <summary>
        /// A wrong hash answers UserExist, as the client reads it.
        /// </summary>
        public VerifyEncryptionKeyResult VerifyEncryptionKey(VerifyEncryptionKeyRequest request)
        {
            var account = _host.Store.SignIn(request.UserName, request.Password, request.AuthenticationToken);
            ResultCode code;
            if (account == null)
                code = ResultCode.InvalidUserNameOrPassword;
            else if (string.Equals(request.EncryptionKeyHash, StandIn.Sha256Hex(account.EncryptionKey), StringComparison.OrdinalIgnoreCase))
                code = ResultCode.Success;
            else
                code = ResultCode.UserNameAlreadyTaken;
            return new VerifyEncryptionKeyResult { Result = new MethodResult { Result = (int)code } };
        }

        public global::VALSAFEN.Contracts.Shared.ResultCode GetAccountUsedSpace(string userName, string password, out long usedSpaceInKB) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Shared.MethodResult GetAccountSystems(string userName, string password, string serverName, out global::VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.SystemInfo[] systems) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Shared.MethodResult GetAccountFilesAndFolders(string userName, string password, string serverName, string systemName, string path, global::VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.SortField sortField, global::VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.SortDirection sortDirection, int startIndex, int pageSize, out int totalCount, out global::VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.FileInfo[] items) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Shared.MethodResult GetFileVersions(string userName, string password, string serverName, long fileID, out global::VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.FileVersion[] fileVersions) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Shared.MethodResult SearchFilesEx(string userName, string password, string serverName, string systemName, string path, bool searchInSubfolders, string fileName, string fileType, string fileExtensions, long? fileSizeInKbFrom, long? fileSizeInKbTo, global::System.DateTime? backupDateFrom, global::System.DateTime? backupDateTo, global::VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.SortField sortField, global::VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.SortDirection sortDirection, int startIndex, int pageSize, out int totalCount, out global::VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.FileInfo[] items) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.UserAccount.GetAccountInfoFastResult GetAccountInfoFast(global::VALSAFEN.Contracts.Pelnotia.UserAccount.GetAccountInfoFastRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.Entity.GetEntityPathResult GetEntityPath(global::VALSAFEN.Contracts.Pelnotia.Entity.GetEntityPathRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.Cove.GetCoveEnrollmentResult GetCoveEnrollment(global::VALSAFEN.Contracts.Pelnotia.Cove.GetCoveEnrollmentRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.ApplicationUser.GetApplicationUserResponse GetApplicationUserInfo(string username, string password, string authenticationToken, global::VALSAFEN.Contracts.Pelnotia.ApplicationUser.GetAppUserAdditionalParameters additionalParameters) { throw new NotSupportedException(); }
        public bool ValidateMonitoredUsernameByAuthToken(string authenticationToken, string username) { throw new NotSupportedException(); }
        public global::System.Collections.Generic.List<global::VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.KeyValuePair<string, bool>> ValidateMonitoredUsernamesByAuthToken(string authenticationToken, global::System.Collections.Generic.List<string> usernames) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.MonitoredEntitiesValidationResponse ValidateMonitoredEntitiesByAuthToken(global::VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.MonitoredEntitiesValidationRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.UserAccount.GetTrialPlanByCTCResult GetTrialPlanByCTC(global::VALSAFEN.Contracts.Pelnotia.UserAccount.GetTrialPlanByCTCRequest request) { throw new NotSupportedException(); }
        /// <summary>
        /// The backup policies assigned to the account (none unless a test assigns some); a wrong password is refused.
        /// </summary>
        public GetBackupPolicyResponse GetBackupPolicyForAccount(string accountName, string password, string systemName)
        {
            var account = _host.Store.SignIn(accountName, password, null);
            if (account == null)
                return new GetBackupPolicyResponse { ResultCode = GetBackupPolicyResult.InvalidUserNameOrPassword };
            return new GetBackupPolicyResponse { ResultCode = GetBackupPolicyResult.Success, NewPolicies = account.Policies };
        }
        public global::VALSAFEN.Contracts.Shared.ResultCode UpgradeAccountToAdmin(string username, string password) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.UserAccount.CreateAndSendResetPasswordLinkResult CreateAndSendResetPasswordLink(global::VALSAFEN.Contracts.Pelnotia.UserAccount.CreateAndSendResetPasswordLinkRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.UserAccount.ResetPasswordResult ResetPassword(global::VALSAFEN.Contracts.Pelnotia.UserAccount.ResetPasswordRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.Tokens.IsTokenValidResult IsActivationCodeValid(global::VALSAFEN.Contracts.Pelnotia.Tokens.IsTokenValidRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.GetAccountPasswordAsAdminResult GetAccountPasswordAsAdmin(global::VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService.GetAccountPasswordAsAdminRequest request) { throw new NotSupportedException(); }
        /// <summary>
        /// Creates the account in the token's entity when the token is that entity's generation token; any other token is refused.
        /// </summary>
        public CreateAccountByTokenResult CreateAccountByToken(CreateAccountByTokenRequest request)
        {
            var code = _host.IsGenerationToken(request.Token, request.EntityId)
                ? _host.CreateAccount(request.Username, request.Password, request.FullName, request.Email, false, false, request.EntityId)
                : ResultCode.InvalidAuthToken;
            return new CreateAccountByTokenResult { Result = new MethodResult { Result = (int)code } };
        }
        public global::VALSAFEN.Contracts.Pelnotia.UserAccount.GetPasswordByTokenResult GetPasswordByToken(global::VALSAFEN.Contracts.Pelnotia.UserAccount.GetPasswordByTokenRequest getPasswordByTokenRequest) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.UserAccount.AssignPolicyResult AssignPolicy(global::VALSAFEN.Contracts.Pelnotia.UserAccount.AssignPolicyRequest assignPolicyRequest) { throw new NotSupportedException(); }
        // The account's new type is kept; an UltraSafePrime account's sealed escrow becomes its key
        // (getenckey hands it back).
        public global::VALSAFEN.Contracts.Pelnotia.UserAccount.ChangeAccountSecurityTypeResult ChangeAccountSecurityType(global::VALSAFEN.Contracts.Pelnotia.UserAccount.ChangeAccountSecurityTypeRequest request)
        {
            var code = _host.Store.Change(d =>
            {
                var account = _host.Store.SignIn(request.UserName, request.Password, null);
                if (account == null)
                    return ResultCode.InvalidUserNameOrPassword;
                account.SecurityType = request.AccountSecurityType;
                if (!string.IsNullOrEmpty(request.SealedEscrow))
                    account.EncryptionKey = request.SealedEscrow;
                return ResultCode.Success;
            });
            return new global::VALSAFEN.Contracts.Pelnotia.UserAccount.ChangeAccountSecurityTypeResult { Result = new MethodResult { Result = (int)code } };
        }
        public global::VALSAFEN.Contracts.Pelnotia.UserAccount.VerifyPrivateKeyResult VerifyPrivateKey(global::VALSAFEN.Contracts.Pelnotia.UserAccount.VerifyPrivateKeyRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount.ChangeEasybackupStateResponse ChangeEasybackupState(global::VALSAFEN.Contracts.Pelnotia.UserAccount.ChangeEasybackupStateRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.UserAccount.GetBackupAccountSettingsResult GetBackupAccountSettings(global::VALSAFEN.Contracts.Pelnotia.UserAccount.GetBackupAccountSettingsRequest request) { throw new NotSupportedException(); }
        // The account's image-stream (advanced folder) settings as the client last saved them (none at first), each
        // folder numbered; a wrong password is refused.
        public GetImageStreamSettingsResult GetImageStreamSettings(GetImageStreamSettingsRequest request)
        {
            var account = _host.Store.SignIn(request.Username, request.PasswordEnc.Decrypt(), null);
            return new GetImageStreamSettingsResult
            {
                Result = new MethodResult { Result = (int)(account == null ? ResultCode.InvalidUserNameOrPassword : ResultCode.Success) },
                ImageStreamSettings = account?.ImageStreamSettings ?? new ImageStreamSettings { ImageStreamFolders = new List<ImageStreamFolder>() }
            };
        }
        public SetImageStreamSettingsResult SetImageStreamSettings(SetImageStreamSettingsRequest request)
        {
            var settings = request.ImageStreamSettings;
            for (int i = 0; i < settings.ImageStreamFolders.Count; i++)
                settings.ImageStreamFolders[i].ImageStreamFolderId = i + 1;
            var code = _host.Store.Change(d =>
            {
                var account = _host.Store.SignIn(request.Username, request.PasswordEnc.Decrypt(), null);
                if (account == null)
                    return ResultCode.InvalidUserNameOrPassword;
                account.ImageStreamSettings = settings;
                return ResultCode.Success;
            });
            return new SetImageStreamSettingsResult { Result = new MethodResult { Result = (int)code }, ImageStreamSettings = settings };
        }
        // The account's bare-metal settings as the client last set them (none at first); an unknown token is refused.
        public global::VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Results.GetBareMetalSettingsResult GetBareMetalSettings(global::VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Requests.GetBareMetalSettingsRequest request)
        {
            var account = _host.Store.Read(d => AccountOfToken(d, request.AuthenticationToken));
            return new global::VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Results.GetBareMetalSettingsResult
            {
                Result = new MethodResult { Result = (int)(account == null ? ResultCode.InvalidToken : ResultCode.Success) },
                BareMetalSettings = account?.BareMetalSettings
            };
        }
        private static StoredAccount AccountOfToken(StoreData data, string token)
        {
            return string.IsNullOrEmpty(token) ? null : data.Accounts.FirstOrDefault(a => a.Token == token);
        }
        /// <summary>
        /// The server lists no ransomware patterns for a signed-in account.
        /// </summary>
        public global::VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Results.GetRansomwareSettingsResult GetRansomwareSettings(global::VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Requests.GetRansomwareSettingsRequest request)
        {
            bool signedIn = !string.IsNullOrEmpty(request.AuthenticationToken)
                && _host.Store.Read(d => d.Accounts.Any(a => a.Token == request.AuthenticationToken));
            return new global::VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Results.GetRansomwareSettingsResult
            {
                Result = new MethodResult { Result = (int)(signedIn ? ResultCode.Success : ResultCode.InvalidToken) },
                Settings = signedIn ? new global::VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Business.RansomwareSettings { Criterias = new global::VALSAFEN.Contracts.Pelnotia.DataContracts.Ransomware.Business.RansomwareCriteria[0] } : null
            };
        }
        public global::VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Results.SetBareMetalSettingsResult SetBareMetalSettings(global::VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Requests.SetBareMetalSettingsRequest request)
        {
            var code = _host.Store.Change(d =>
            {
                var account = AccountOfToken(d, request.AuthenticationToken);
                if (account == null)
                    return ResultCode.InvalidToken;
                account.BareMetalSettings = request.BareMetalSettings;
                return ResultCode.Success;
            });
            return new global::VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Results.SetBareMetalSettingsResult { Result = new MethodResult { Result = (int)code } };
        }
        public global::VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Results.SetBackupSetResult SetBackupSet(global::VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Requests.SetBackupSetRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Results.GetBackupSetResult GetBackupSet(global::VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Requests.GetBackupSetRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Results.DeleteBackupSetResult DeepDeleteBackupSet(global::VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Requests.DeleteBackupSetRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa.RequestPinResult RequestPin(global::VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa.RequestPinRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount.GetApplicationUserInfoFastResult GetApplicationUserInfoFast(global::VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount.GetApplicationUserInfoFastRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount.ResolveUrlResult ResolveUrl(global::VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount.ResolveUrlRequest request) { throw new NotSupportedException(); }
        /// <summary>
        /// The update channel is the blob folder: its description and packages are placed there (Store.BlobPath).
        /// </summary>
        public global::VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount.ResolveUpdateChannelUrlResult ResolveUpdateChannelUrl(global::VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount.ResolveUpdateChannelRequest request)
        {
            return new global::VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount.ResolveUpdateChannelUrlResult { Result = new MethodResult { Result = (int)ResultCode.Success }, Url = _host.BlobUrl(string.Empty), TimeIntervalMins = 60 * 24 * 7 };
        }
        /// <summary>
        /// The stand-in's migration key for a signed-in account.
        /// </summary>
        public global::VALSAFEN.Contracts.Pelnotia.Migration.GetMigrationKeyResult GetMigrationKey(global::VALSAFEN.Contracts.Pelnotia.Migration.GetMigrationKeyRequest request)
        {
            if (_host.Store.SignIn(request.UserName, null, request.AuthenticationToken) == null)
                return new global::VALSAFEN.Contracts.Pelnotia.Migration.GetMigrationKeyResult { Result = new MethodResult { Result = (int)ResultCode.InvalidUserNameOrPassword } };
            return new global::VALSAFEN.Contracts.Pelnotia.Migration.GetMigrationKeyResult
            {
                Result = new MethodResult { Result = (int)ResultCode.Success },
                KeyId = StandIn.MigrationKeyId,
                PublicKey = Convert.ToBase64String(_host.MigrationKey.PublicKey)
            };
        }
        public global::VALSAFEN.Contracts.Pelnotia.UserAccount.GetAccountStorageConfigurationResult GetAccountStorageConfiguration(global::VALSAFEN.Contracts.Pelnotia.UserAccount.GetAccountStorageConfigurationRequest request) { throw new NotSupportedException(); }
        public global::VALSAFEN.Contracts.Pelnotia.Device.GetDeviceSettingsResult GetDeviceSettings(global::VALSAFEN.Contracts.Pelnotia.Device.GetDeviceSettingsRequest request) { throw new NotSupportedException(); }
    }
}
