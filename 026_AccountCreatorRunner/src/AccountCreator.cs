/*
 * Creates backup-service accounts for Windows users and can assign them a policy, driven by
 * settings read through Load. Run takes one of three paths: it signs a stored account in again to
 * assign a policy, it creates an account for every active or connected Windows session, or it
 * creates one for the current process user. Each creation fills the username and email templates,
 * checks the local repository, calls the web service, signs in and may assign a policy. The
 * _targetWindowsAccount field carries the processed account into the web request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using VALSAFEN.Contracts.Shared;
using Operations.Logger;
using VALSAFEN.SharedEverywhere;
using DorbeVex.ObraLio.Contracts;

namespace AccountCreatorRunner
{
    public class AccountCreator : Logged
    {
        /// <summary>
        /// Placeholders are matched after FillTemplate lowercases the template, so they must stay
        /// lowercase here.
        /// </summary>
        private const string UsernamePlaceholder = "{username}";
        private const string DomainPlaceholder = "{domain}";
        private const string MachineNamePlaceholder = "{machinename}";
        private readonly IAuth _authService;
        private readonly AccountRepository _accountRepository;
        /// <summary>
        /// Set by CreateBackupAccount before each creation and kept afterwards. While it is still
        /// null, the create request falls back to the current process user.
        /// </summary>
        private WindowsAccount _targetWindowsAccount;

        /// <summary>
        /// Needs the database configured beforehand, as Program does with
        /// Bootstrapper.SetupDatabase before constructing this class.
        /// </summary>
        public AccountCreator()
        {
            _authService = Global.AuthServiceFactory.Create();
            _accountRepository = new AccountRepository(DB.Config());
        }

        /// <summary>
        /// Returns one description per processed Windows account. Early failures return a single
        /// entry with a null account.
        /// </summary>
        public IReadOnlyCollection<AccountCreatorResultDescription> Run()
        {
            AccountCreatorRunnerSettings settings = Load();

            IReadOnlyCollection<AccountCreatorResultDescription> ToResults(
                WindowsAccount windowsAccount,
                AccountCreatorResult result) =>
                new List<AccountCreatorResultDescription>
                {
                    new AccountCreatorResultDescription(windowsAccount, result)
                }.AsReadOnly();

            // Policy-only path: with a policy id and a username, no account is created. The stored
            // account is signed in again with its saved login and password, and the policy is
            // assigned under the account's own EntityId. Any failure on this path, including a
            // missing stored account, is reported as InvalidRegistryItems.
            if (settings != null && settings.PolicyId > 0 && !string.IsNullOrEmpty(settings.Username))
            {
                Account account = _accountRepository.Load(settings.Username);
                if (account != null)
                {
                    account = Authenticate(
                        account.Login,
                        account.Password,
                        !settings.IsSilentMode);

                    if (account != null &&
                        AssignPolicyIfRequired(
                            account,
                            settings.PolicyId,
                            account.EntityId).IsSuccess())
                    {
                        // Only the login is known here, so domain and SID stay null.
                        return ToResults(
                            new WindowsAccount(account.Login, null, null),
                            AccountCreatorResult.Success);
                    }
                }

                return ToResults(null, AccountCreatorResult.InvalidRegistryItems);
            }

            if (!ValidateSettings(settings))
            {
                return ToResults(null, AccountCreatorResult.InvalidRegistryItems);
            }

            // OneUserPerDevice stops creation when the local repository already holds any account.
            if (settings.OneUserPerDevice && _accountRepository.Any())
            {
                return ToResults(null, AccountCreatorResult.AnUserHasExisted);
            }

            if (settings.UseActiveWindowsUsers)
            {
                IReadOnlyCollection<WindowsAccount> windowsAccounts = WindowsUsersTool.GetActiveWindowsAccounts();

                var results = new List<AccountCreatorResultDescription>();
                foreach (WindowsAccount windowsAccount in windowsAccounts)
                {
                    AccountCreatorResult result = CreateBackupAccount(settings, windowsAccount);
                    results.Add(new AccountCreatorResultDescription(windowsAccount, result));

                    // Folder paths are saved for the session's SID whatever the creation result
                    // was. Null entries, left where a Shell Folders value is absent, are dropped
                    // first.
                    var osUserRepository = new OsUserRepository(DB.Config());
                    osUserRepository.Save(
                        windowsAccount.Sid,
                        windowsAccount.Folders
                            .Where(item => item != null)
                            .Select(item => item.FolderPath)
                            .ToArray());
                }

                return results.AsReadOnly();
            }

            // Default path: a single account for the user running this process, with a null SID
            // and no folders.
            WindowsAccount currentWindowsAccount = GetCurrentWindowsAccount();
            return ToResults(currentWindowsAccount, CreateBackupAccount(settings, currentWindowsAccount));
        }

        /// <summary>
        /// Validates the filled username and email before any web call and skips users already
        /// stored locally. It then creates the account, signs in and optionally assigns a policy. A
        /// failed policy assignment does not change the Success result; it is only logged inside
        /// AssignPolicyIfRequired.
        /// </summary>
        private AccountCreatorResult CreateBackupAccount(AccountCreatorRunnerSettings settings, WindowsAccount windowsAccount)
        {
            string username = FillTemplate(settings.UsernameTemplate, windowsAccount);
            string email = GetEmail(settings, windowsAccount);

            if (!username.IsUsername())
            {
                Log.Error("Username [{0}] did not pass validation rules", username);
                return AccountCreatorResult.InvalidUsername;
            }

            if (!email.IsEmail())
            {
                Log.Info("Email [{0}] did not pass validation rules", email);
                return AccountCreatorResult.InvalidEmail;
            }

            if (AlreadyAuthenticated(username))
            {
                return AccountCreatorResult.AlreadyAuthenticated;
            }

            // Must precede CreateAccount, because the private overload reads this field to build
            // DomainUserName.
            _targetWindowsAccount = windowsAccount;
            if (!CreateAccount(username, email, settings, out string password))
            {
                return AccountCreatorResult.FailedToCreateAccount;
            }

            // Auto-login is recorded only when neither DisableAutoLogin nor IsSilentMode is set.
            Account account = Authenticate(username, password, !settings.DisableAutoLogin && !settings.IsSilentMode);
            if (account == null)
            {
                return AccountCreatorResult.FailedToAuthenticate;
            }

            if (settings.PolicyId > 0)
            {
                AssignPolicyIfRequired(account, settings.PolicyId, settings.CreationEntityId);
            }

            return AccountCreatorResult.Success;
        }

        private string GetEmail(AccountCreatorRunnerSettings settings, WindowsAccount windowsAccount)
        {
            string email = FillTemplate(settings.EmailTemplate, windowsAccount);

            if (!email.IsEmail())
            {
                var domainTokens = email.Split('@');
                var endTokens = domainTokens[domainTokens.Length - 1];
                if (!endTokens.Contains("."))
                {
                    email += ".local";
                }
            }

            return email;
        }

        /// <summary>
        /// Generates a password from the first 10 hex digits of a new GUID and asks the server to
        /// create the account. An account that already exists counts as success once its password
        /// is fetched. License-assignment failures are logged but still count as success, and every
        /// other code fails.
        /// </summary>
        protected virtual bool CreateAccount(string backupUsername, string email, AccountCreatorRunnerSettings settings, out string password)
        {
            password = Guid.NewGuid().ToString("N").Substring(0, 10);

            ResultCode result = CreateAccount(
                backupUsername,
                password,
                email,
                settings.GenerationToken,
                settings.CreationEntityId,
                settings.AccountQuota);

            if (!result.IsSuccess())
            {
                if (result == ResultCode.UserAccountAlreadyExists)
                {
                    // The existing account's password replaces the generated one, so the later
                    // sign-in in CreateBackupAccount uses it.
                    password = GetPassword(backupUsername, settings.GenerationToken, settings.CreationEntityId);
                    if (string.IsNullOrEmpty(password))
                    {
                        Log.Error("Password cannot be empty");
                        return false;
                    }
                }
                else if (result == ResultCode.FailedToAssignLicenseInSubscription ||
                         result == ResultCode.FailedToAssignDefaultLicenseToAccount)
                {
                    Log.Error("Could not assign EndGuard license");
                }
                else
                {
                    Log.Error(result.Description());
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Signs in through the auth service without an MFA pin and returns null when
        /// authentication fails or throws. With autoLogin, the username becomes the last login in
        /// Config, auto-login is switched on, the name is added to Logins once, and Config is
        /// saved.
        /// </summary>
        protected virtual Account Authenticate(string username, string password, bool autoLogin)
        {
            Account account = null;
            try
            {
                // The account is assigned before the Config updates, so an exception while saving
                // Config is logged but the signed-in account is still returned.
                account = _authService.Auth(
                        new Credentials
                        {
                            Login = username,
                            Password = password
                        },
                        (MfaPin)null,
                        null);

                if (account == null)
                {
                    Log.Error("Could not authenticate [{0}]", username);
                }
                else if (autoLogin)
                {
                    Config.Instance.LastLogin = username;
                    Config.Instance.AutoLogin = true;
                    if (!Config.Instance.Logins.Contains(username))
                    {
                        Config.Instance.Logins.Add(username);
                    }

                    Config.Instance.Save();
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Could not authenticate [{0}]", username);
            }

            return account;
        }

        /// <summary>
        /// A username found in the local account repository counts as already signed in, so no
        /// server call is made for it.
        /// </summary>
        private bool AlreadyAuthenticated(string username)
        {
            if (_accountRepository.Load(username) != null)
            {
                Log.Info($"Account already logged in.");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lowercases the whole template first, so placeholders match in any case, but substituted
        /// values keep their own case. For example, "{UserName}@{Domain}" with user "User1" and
        /// domain "CORP" gives "User1@CORP". Any other template text ends up lowercase.
        /// </summary>
        private string FillTemplate(string template, WindowsAccount windowsAccount)
        {
            return template
                .ToLowerInvariant()
                .Replace(UsernamePlaceholder, windowsAccount.UserName)
                .Replace(DomainPlaceholder, windowsAccount.Domain)
                .Replace(MachineNamePlaceholder, MachineName);
        }

        private WindowsAccount GetCurrentWindowsAccount()
        {
            return new WindowsAccount(WindowsUserName, Domain, null);
        }

        private static string WindowsUserName => Environment.UserName;

        /// <summary>
        /// Prefers the machine's DNS domain name and falls back to the user's domain name when that
        /// is empty.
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

        private static string MachineName => Environment.MachineName;

        /// <summary>
        /// Checks run in order, and the first failure logs and returns false. A policy id plus a
        /// username skips the template and token checks.
        /// </summary>
        private bool ValidateSettings(AccountCreatorRunnerSettings settings)
        {
            if (settings == null)
            {
                Log.Info("No account creation info found or could be read.");
                return false;
            }

            if (settings.CreationEntityId <= 0)
            {
                Log.Error("CreationEntityId cannot be {0}", settings.CreationEntityId);
                return false;
            }

            if (settings.PolicyId > 0 && !string.IsNullOrEmpty(settings.Username))
            {
                return true;
            }

            if (string.IsNullOrEmpty(settings.UsernameTemplate))
            {
                Log.Error("UsernameTemplate cannot be empty");
                return false;
            }

            if (string.IsNullOrEmpty(settings.GenerationToken))
            {
                Log.Error("GenerationToken cannot be empty");
                return false;
            }

            if (string.IsNullOrEmpty(settings.EmailTemplate))
            {
                Log.Error("EmailTemplate cannot be empty");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Run and ValidateSettings treat a null return as invalid settings.
        /// </summary>
        protected virtual AccountCreatorRunnerSettings Load()
        {
            return AccountCreatorRunnerSettings.Load();
        }

        private ResultCode CreateAccount(
            string backupUsername,
            string password,
            string email,
            string token,
            int entityId,
            int accountSize)
        {
            MethodResult result;
            WindowsAccount targetAccount = _targetWindowsAccount ?? GetCurrentWindowsAccount();
            using (IWebService<IClientService> service = WS.Init<IClientService>())
            {
                var request = new CreateAccountByTokenRequest
                {
                    AccountSizeInMB = accountSize,
                    Email = email,
                    EntityId = entityId,
                    Password = password,
                    Token = token,
                    Username = backupUsername,
                    FullName = "Not set",
                    EndGuardLicense = true,
                    DomainUserName = $"{targetAccount.Domain}\\{targetAccount.UserName}"
                };

                result = service.Channel.CreateAccountByToken(request).Result;
            }

            return (ResultCode)result.Result;
        }

        /// <summary>
        /// Fetches the stored password of an existing account and decrypts it with a key built from
        /// the username. It returns an empty string when the server call does not succeed, which
        /// CreateAccount treats as failure.
        /// </summary>
        private string GetPassword(string username, string token, int entityId)
        {
            GetPasswordByTokenResult result;
            using (IWebService<IClientService> service = WS.Init<IClientService>())
            {
                var request = new GetPasswordByTokenRequest
                {
                    EntityId = entityId,
                    Token = token,
                    Username = username
                };
                result = service.Channel.GetPasswordByToken(request);
            }

            if (result.Result.IsSuccess())
            {
                return StringEncryption.Decrypt(result.EncryptedPassword, GetEncryptionKey(username));
            }

            return string.Empty;
        }

        private string GetEncryptionKey(string name)
        {
            return StringExtensions.Reverse(name).ToUpper();
        }

        /// <summary>
        /// First requests the remote policy; a non-null answer means one is already applied, and
        /// AccountRegistrationSuccess is returned without assigning. Otherwise the policy is
        /// assigned for this machine name using the account's own credentials. The remote policy is
        /// then requested again whether or not assignment succeeded, and the assignment's result
        /// code is returned for Run to check.
        /// </summary>
        protected virtual ResultCode AssignPolicyIfRequired(Account account, int policyId, int entityId)
        {
            var untouchedRemotePolicyApplier = new FileFolderRemotePolicyApplier(account);

            if (untouchedRemotePolicyApplier.RequestAndApplyRemotePolicy((OsUserInfo)null) != null)
            {
                Log.Info("Account already has a policy. Skipping assignment.");
                return ResultCode.AccountRegistrationSuccess;
            }

            AssignPolicyResult assignPolicyResult;
            using (IWebService<IClientService> service = WS.Init<IClientService>())
            {
                var request = new AssignPolicyRequest
                {
                    Username = account.Login,
                    Password = account.Password,
                    PolicyId = policyId,
                    EntityId = entityId,
                    SystemName = Environment.MachineName
                };
                assignPolicyResult = service.Channel.AssignPolicy(request);
            }

            MethodResult result = assignPolicyResult.Result;
            if (!result.IsSuccess())
            {
                Log.Error("Unable to set policy for [{0}]. ResultCode = [{1}]", account.Login, result);
            }

            untouchedRemotePolicyApplier.RequestAndApplyRemotePolicy((OsUserInfo)null);
            return result.ResultCode;
        }
    }
}
