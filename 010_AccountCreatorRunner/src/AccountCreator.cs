/*
 * Creates a backup account for the current Windows user from settings under HKLM, or attaches a
 * policy to an account that already exists. Run reads the settings through ExtractFromRegistry and
 * then takes one of two paths. The existing-account path loads the named account from the local
 * repository, authenticates it and assigns the policy. The new-account path validates the
 * settings, fills the username and email templates with the Windows user and domain, creates the
 * account through the client web service, authenticates it and may assign a policy. The protected
 * virtual methods let subclasses replace the registry, creation, authentication and policy steps.
 */
using System;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Reflection;
using Microsoft.Win32;
using VALSAFEN.Client.Core.DB;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.AppServices;
using DorbeVex.Client.Library.Core.PolicyAppliers;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.Repositories;

namespace AccountCreatorRunner
{
    /// <summary>
    /// Outcome of Run, one value per step that can stop it. InvalidRegistryItems also covers a
    /// failed login or policy assignment on the existing-account path.
    /// </summary>
    public enum AccountCreatorResult
    {
        Success,
        InvalidRegistryItems,
        InvalidUsername,
        InvalidEmail,
        AlreadyAuthenticated,
        FailedToCreateAccount,
        FailedToAuthenticate
    }

    public class AccountCreator
    {
        /// <summary>
        /// Raw settings read from the AccountSettings key. Missing strings become empty strings,
        /// and missing or unparsable integers become -1, so PolicyId &gt; 0 means a policy was
        /// configured.
        /// </summary>
        public class AccountCreatorRegistryValues
        {
            public int PolicyId { get; set; }
            public string GenerationToken { get; set; }
            public int AccountQuota { get; set; }
            public string UsernameTemplate { get; set; }
            public string EmailTemplate { get; set; }
            public int CreationEntityId { get; set; }
            /// <summary>
            /// When this is set and PolicyId is positive, it names an existing local account that
            /// receives the policy instead of a new account being created.
            /// </summary>
            public string Username { get; set; }
        }

        private readonly AuthService authService;
        private AccountRepository accountRepository;
        private static readonly ILog log = LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        //Registry keys used to store Account Information
        private const string PolicyIdReg = "PolicyId";
        private const string GenerationTokenReg = "GenerationToken";
        private const string AccountQuotaReg = "AccountQuota";
        private const string UsernameTemplateReg = "UsernameTemplate";
        private const string EmailTemplateReg = "EmailTemplate";
        private const string CreationEntityIdReg = "CreationEntityId";
        private const string UsernameReg = "Username";

        /// <summary>
        /// These are matched after the template is lowercased, so {USERNAME} or {Domain} in the
        /// registry match as well.
        /// </summary>
        private const string UsernamePlaceholder = "{username}";
        private const string DomainPlaceholder = "{domain}";

        /// <summary>
        /// The repository is built from DB.Config(), so the database must be set up before
        /// construction.
        /// </summary>
        public AccountCreator()
        {
            authService = new AuthService();
            accountRepository = new AccountRepository(DB.Config());
        }

        public AccountCreatorResult Run()
        {
            AccountCreatorRegistryValues regValues = ExtractFromRegistry();

            // The existing-account path skips ValidateRegValues, so CreationEntityId, the token
            // and the templates are not required here. The policy goes to the entity stored on the
            // loaded account.
            if (regValues != null && regValues.PolicyId > 0 && !String.IsNullOrEmpty(regValues.Username))
            {
                Account account = accountRepository.Load(regValues.Username);
                if (account != null)
                {
                    // The stored login and decrypted password are reused to get a freshly
                    // authenticated account.
                    account = Authenticate(account.Login, account.PasswordDec);
                    if (account != null && AssignPolicyIfRequired(account, regValues.PolicyId, account.EntityId).IsSuccess())
                    {
                        return AccountCreatorResult.Success;
                    }
                }

                // A missing account, a failed login and a failed policy assignment all end here.
                return AccountCreatorResult.InvalidRegistryItems;
            }
            else if (!ValidateRegValues(regValues))
            {
                return AccountCreatorResult.InvalidRegistryItems;
            }
            
            // Validation has ensured both templates are non-empty. With "{username}-{domain}",
            // user "bob" and domain "corp.example", the username becomes "bob-corp.example".
            string backupUsername = FillTemplate(regValues.UsernameTemplate);
            string email = GetEmail(regValues);

            if (!backupUsername.IsUsername())
            {
                log.Error("Username [{0}] did not pass validation rules", backupUsername);
                return AccountCreatorResult.InvalidUsername;
            }

            if (!email.IsEmail())
            {
                log.Info("Email [{0}] did not pass validation rules", email);
                return AccountCreatorResult.InvalidEmail;
            }

            // A record for this username in the local repository means setup has already run, so
            // nothing is created again.
            if (AlreadyAuthenticated(backupUsername))
                return AccountCreatorResult.AlreadyAuthenticated;
            
            string password;
            // password receives either the generated value or, for an already mapped seat, the one
            // fetched from the server.
            if (!CreateAccount(backupUsername, email, regValues, out password))
                return AccountCreatorResult.FailedToCreateAccount;

            Account account1 = Authenticate(backupUsername, password);
            if (account1 == null)
                return AccountCreatorResult.FailedToAuthenticate;

            // PolicyId is -1 when it is absent from the registry, so assignment is optional here,
            // and its result does not change the return value.
            if (regValues.PolicyId > 0)
            {
                AssignPolicyIfRequired(account1, regValues.PolicyId, regValues.CreationEntityId);
            }

            return AccountCreatorResult.Success;
        }

        private string GetEmail(AccountCreatorRegistryValues regValues)
        {
            string email = FillTemplate(regValues.EmailTemplate);

            if (!email.IsEmail())
            {
                // Try appending ".local" to email
                if (!email.Split('@')[email.Split('@').Length - 1].Contains("."))
                {
                    email += ".local";
                }
            }

            return email;
        }

        /// <summary>
        /// Generates a 10-character password from the first hex digits of a new GUID and requests
        /// the account. Returns true on success, on an already mapped user seat once the server
        /// password has been retrieved, and on EndGuard license errors, which are logged but do not
        /// stop the run. Any other code is logged and returns false.
        /// </summary>
        protected virtual bool CreateAccount(string backupUsername, string email,
            AccountCreatorRegistryValues regValues, out string password)
        {
            password = Guid.NewGuid().ToString("N").Substring(0, 10);

            ResultCode result = CreateAccount(backupUsername, password, email, regValues.GenerationToken,
                regValues.CreationEntityId, regValues.AccountQuota);

            if (!result.IsSuccess())
            {
                // Backup account already existed for full end guard seat. 
                // User Seat is filled. We must retrieve password for account authentication
                if (result == ResultCode.UserSeatMappingAlreadyExists) 
                {
                    // The generated password does not belong to the existing account, so the
                    // stored one is fetched and decrypted. An empty result means the lookup
                    // failed.
                    password = GetPassword(backupUsername, regValues.GenerationToken, regValues.CreationEntityId);
                    if (string.IsNullOrEmpty(password))
                    {
                        log.Error("Password cannot be empty");
                        return false;
                    }
                }
                else if (result == ResultCode.EndGuardLicenseNotAssigned ||
                         result == ResultCode.EndGuardLicenseNotAvailable)
                {
                    log.Error("Could not assign EndGuard license");
                }
                else
                {
                    log.Error(result.Description());
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null both when the service gives no account and when it throws, so callers need
        /// only a null check.
        /// </summary>
        protected virtual Account Authenticate(string username, string password)
        {
            Account account = null;

            try
            {
                account = authService.Auth(username, password);

                if (account == null)
                {
                    log.Error("Could not authenticate [{0}]", username);
                }
            }
            catch (Exception exception)
            {
                log.Error(exception, "Could not authenticate [{0}]", username);
            }

            return account;
        }

        /// <summary>
        /// Checks only the local repository, not the server. Any stored record under this username
        /// counts as already logged in.
        /// </summary>
        private bool AlreadyAuthenticated(string username)
        {
            Account account = accountRepository.Load(username);

            if (account == null) return false;

            log.Info("Account already logged in.");
            return true;
        }

        // Fills Placeholders with actual values (e.g. {username} with the windows username of the computer)
        private string FillTemplate(string template)
        {
            // Only the template is lowercased. The substituted names keep their case, so
            // "{USERNAME}" with user "Bob" yields "Bob".
            var filledTemplate = template
                .ToLowerInvariant()
                .Replace(UsernamePlaceholder, WindowsUserName)
                .Replace(DomainPlaceholder, Domain);
            return filledTemplate;
        }

        private static string WindowsUserName
        {
            get { return Environment.UserName; }
        }

        /// <summary>
        /// Prefers the machine's DNS domain name and falls back to the Windows logon domain when
        /// that is empty.
        /// </summary>
        private static string Domain
        {
            get
            {
                string domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                if (string.IsNullOrEmpty(domain))
                {
                    domain = Environment.UserDomainName;
                }
                return domain;
            }
        }

        /// <summary>
        /// Checks the settings needed to create an account. CreationEntityId must be positive,
        /// which also rejects the -1 used for a missing or unparsable value. Then the username
        /// template, token and email template are checked in that order, and the first empty one is
        /// logged.
        /// </summary>
        private bool ValidateRegValues(AccountCreatorRegistryValues regValues)
        {
            if (regValues == null)
            {
                log.Info("No account creation info found or could be read.");
                return false;
            }

            if (regValues.CreationEntityId <= 0)
            {
                log.Error("CreationEntityId cannot be {0}", regValues.CreationEntityId);
                return false;
            }

            if (regValues.PolicyId > 0 && !String.IsNullOrEmpty(regValues.Username))
            {
                // This is a key to apply a policy to an existing Backup account. GenerationToken not needed
                return true;
            }

            if (String.IsNullOrEmpty(regValues.UsernameTemplate))
            {
                log.Error("UsernameTemplate cannot be empty");
                return false;
            }

            if (String.IsNullOrEmpty(regValues.GenerationToken))
            {
                log.Error("GenerationToken cannot be empty");
                return false;
            }

            if (String.IsNullOrEmpty(regValues.EmailTemplate))
            {
                log.Error("EmailTemplate cannot be empty");
                return false;
            }

            return true;
        }

        // AccountSettings Key
        // [SOFTWARE\VALSAFEN\AccountSettings]
        // [HKEY_LOCAL_MACHINE\SOFTWARE\VALSAFEN\AccountSettings]
        // "PolicyId"=dword:00000007 (optional)
        // "GenerationToken"="<generation-token>"
        // "AccountQuota"="20000000"
        // "CreationEntityId"="123"
        // "UsernameTemplate"="{username}-{domain}"
        // "EmailTemplate"="{username}@{domain}.local"
        // "Username" = "ExistingBackupAccount"
        protected virtual AccountCreatorRegistryValues ExtractFromRegistry()
        {
            // The native path is tried first, then the Wow6432Node path used for 32-bit
            // registrations. If neither key exists, null is returned and Run reports
            // InvalidRegistryItems.
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VALSAFEN\AccountSettings") ??
                                 Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\VALSAFEN\AccountSettings");

            AccountCreatorRegistryValues regValues = null;
            
            if (regKey != null)
            {
                regValues = new AccountCreatorRegistryValues
                {
                    PolicyId = GetRegistryParameterIntSafe(regKey, PolicyIdReg),
                    GenerationToken = GetRegistryParameterSafe(regKey, GenerationTokenReg),
                    AccountQuota = GetRegistryParameterIntSafe(regKey, AccountQuotaReg),
                    UsernameTemplate = GetRegistryParameterSafe(regKey, UsernameTemplateReg),
                    EmailTemplate = GetRegistryParameterSafe(regKey, EmailTemplateReg),
                    CreationEntityId = GetRegistryParameterIntSafe(regKey, CreationEntityIdReg),
                    Username = GetRegistryParameterSafe(regKey, UsernameReg)
                };
            }
            else
            {
                log.Warn("Root Registry key was not found");
            }

            return regValues;
        }

        /// <summary>
        /// Returns the value's string form, or an empty string when the value is missing or reading
        /// it throws, so the result is never null.
        /// </summary>
        private string GetRegistryParameterSafe(RegistryKey regKey, string name)
        {
            try
            {
                object value = regKey.GetValue(name);
                if (value != null)
                {
                    return value.ToString();
                }
            }
            catch (Exception ex)
            {
                log.Warn(ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Values are converted to a string and parsed with the invariant culture, so both a DWORD
        /// and a string such as "20000000" give the same int on any locale. Returns -1 for missing,
        /// unparsable or unreadable values.
        /// </summary>
        private int GetRegistryParameterIntSafe(RegistryKey regKey, string name)
        {
            try
            {
                object value = regKey.GetValue(name);
                if (value != null)
                {
                    string valString = value.ToString();
                    int result;
                    if (int.TryParse(valString, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                    {
                        return result;
                    }

                    log.Warn("Cannot parse Int32 (EntityID) from [{0}]", valString);
                }
            }
            catch (Exception ex)
            {
                log.Warn(ex);
            }

            return -1;
        }

        private ResultCode CreateAccount(string backupUsername, string password, string email, string token,
            int entityId, int accountSize)
        {
            MethodResult result;

            using (var service = WS.Init<IClientService>())
            {
                CreateAccountByTokenRequest request = new CreateAccountByTokenRequest
                {
                    AccountSizeInMB = accountSize,
                    Email = email,
                    EntityId = entityId,
                    Password = password,
                    Token = token,
                    Username = backupUsername,
                    FullName = "Not set",
                    EndGuardLicense = true,
                    DomainUserName = Domain + @"\" + WindowsUserName
                };

                result = service.Channel.CreateAccountByToken(request).Result;
            }

            ResultCode rC = (ResultCode) result.Result;

            return rC;
        }

        /// <summary>
        /// Fetches the stored password of an existing account and decrypts it with a key derived
        /// from the same username. Returns an empty string when the service result is not a
        /// success, which CreateAccount treats as failure.
        /// </summary>
        private string GetPassword(string username, string token, int entityId)
        {
            GetPasswordByTokenResult result = null;

            using (var service = WS.Init<IClientService>())
            {
                GetPasswordByTokenRequest request = new GetPasswordByTokenRequest
                {
                    EntityId = entityId,
                    Token = token,
                    Username = username
                };
                result = service.Channel.GetPasswordByToken(request);
            }

            if (result.Result.IsSuccess())
            {
                return result.EncryptedPassword.Decrypt(GetEncryptionKey(username));
            }

            return string.Empty;
        }

        private string GetEncryptionKey(string name)
        {
            //Reverse the name then make it upper case
            return Helpers.Reverse(name).ToUpper();
        }

        /// <summary>
        /// Asks the remote policy applier first. A non-null result means a policy is already in
        /// place, and Success is returned without calling the service. Otherwise the policy is
        /// requested with the account's own credentials and this machine's name. The applier then
        /// runs again whether or not the assignment succeeded, so a newly assigned policy is
        /// applied at once. Returns the service's result code.
        /// </summary>
        protected virtual ResultCode AssignPolicyIfRequired(Account account, int policyId, int entityId)
        {
            RemotePolicyApplier applier = new FileFolderRemotePolicyApplier(account);
            if (applier.RequestAndApplyRemotePolicy() != null)
            {
                log.Info("Account already has a policy. Skipping assignment.");
                return ResultCode.Success;
            }

            AssignPolicyResult result;

            using (var service = WS.Init<IClientService>())
            {
                AssignPolicyRequest request = new AssignPolicyRequest
                {
                    Username = account.Login,
                    Password = account.PasswordDec,
                    PolicyId = policyId,
                    EntityId = entityId,
                    SystemName = Environment.MachineName
                };
                result = service.Channel.AssignPolicy(request);
            }

            if (!result.Result.IsSuccess())
            {
                log.Error("Unable to set policy for [{0}]. ResultCode = [{1}]", account.Login, result.Result);
            }
            applier.RequestAndApplyRemotePolicy();

            return result.Result.ResultCode;
        }
    }
}
