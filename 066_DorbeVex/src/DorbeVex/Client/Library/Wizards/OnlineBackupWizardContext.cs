using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup;
using DorbeVex.Library.FileSystem.SmartScanner;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Client.Core.Web.SignUp;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// The account context of the sign-in window and the set-up wizards (BuildUi.Context; the
    /// editions derive from it): signs in through Global.AuthServiceFactory, which sets
    /// Global.Account, and keeps the account it signed in to. A sign-in that the server answers
    /// with a PIN demand leaves the context in the Mfa or Totp state; the PIN then completes it.
    /// </summary>
    public class OnlineBackupWizardContext : IAccountContext, WizardContext, IBackupsetContext
    {
        private Credentials _credentials;
        private ScanSettingsRepository _scannerRepository;
        private SmartScanner _scanner;

        public Wizard Wizard { get; set; }

        public Account Account { get; set; }

        /// <summary>
        /// The account's scan settings in the configuration database (made on first use).
        /// </summary>
        public ScanSettingsRepository ScannerRepository
        {
            get { return _scannerRepository ?? (_scannerRepository = new ScanSettingsRepository(Account, DB.Config())); }
        }

        /// <summary>
        /// The smart scanner over the account's saved scan settings (made on first use).
        /// </summary>
        public SmartScanner Scanner
        {
            get { return _scanner ?? (_scanner = new SmartScanner(ScannerRepository.Load(true) ?? ScannerRepository.New(), null)); }
        }

        public IProtectManager ProtectManager { get; set; }

        public long BackupsetSize { get; set; }

        public AccountAuthState AuthState { get; private set; }

        public bool IsAdmin { get; set; }

        /// <summary>
        /// The application types sign-up offers; an edition names its own.
        /// </summary>
        public virtual IEnumerable<KeyValuePair<ApplicationType, string>> AvailableApplicationTypes
        {
            get { yield break; }
        }

        public virtual IEnumerable<KeyValuePair<ApplicationType, string>> GetEquivalentApplications()
        {
            yield break;
        }

        /// <summary>
        /// The popular applications sign-up asks about; an edition names its own.
        /// </summary>
        public virtual IEnumerable<KeyValuePair<ApplicationType, string>> EnumeratePopularApplications()
        {
            yield break;
        }

        /// <summary>
        /// Whether the next start signs in by itself (the configuration's AutoLogin).
        /// </summary>
        public bool IsAutoLogin
        {
            get { return Config.Instance.AutoLogin; }
            set { Config.Instance.AutoLogin = value; }
        }

        /// <summary>
        /// The logins signed in to before (the configuration's Logins).
        /// </summary>
        public string[] GetAllLogins()
        {
            return Config.Instance.Logins.Cast<string>().ToArray();
        }

        protected virtual string GetCustomerTypeCode(ApplicationType applicationType)
        {
            return ApplicationSettings.CustomerTypeCode;
        }

        protected virtual string GetReferralCode(ApplicationType applicationType)
        {
            return ApplicationSettings.ReferralCode;
        }

        public void SignIn(Credentials credentials)
        {
            _credentials = credentials;
            Authenticate(null);
        }

        public void SignUp(Credentials credentials, SignUpDetails details)
        {
            new WebAccess(WS.Binding).SignUp(credentials, new Trial(details.FullName, details.Email, details.IsUltraSafe, details.SecretQuestion, details.SecretAnswer, details.Phone), CancellationToken.None);
            SignIn(credentials);
        }

        /// <summary>
        /// An administrator signs in to a backup user's account: the server hands out that user's
        /// password only for an admin it allows (IAuth.GetPasswordForLoginAsUserName).
        /// </summary>
        public void LoginAsAdmin(Credentials adminCredentials, string login)
        {
            var asAdmin = Global.AuthServiceFactory.Create().GetPasswordForLoginAsUserName(adminCredentials, login);
            SignIn(new Credentials { Login = login, Password = asAdmin.UserPassword });
            Global.LoggedInAsAdmin = true;
        }

        public RequestPinInfo RequestPin()
        {
            var authService = Global.AuthServiceFactory.Create();
            return authService.RequestPin(authService.GetAuthToken(_credentials));
        }

        public void SignInWithPin(MfaPin pin)
        {
            Authenticate(pin);
        }

        public void Logout()
        {
            Account = null;
            Global.Account = null;
            AuthState = AccountAuthState.NotAuthorized;
        }

        public void Dispose()
        {
        }

        private void Authenticate(MfaPin pin)
        {
            try
            {
                Account = Global.AuthServiceFactory.Create().Auth(_credentials, pin, null);
                AuthState = AccountAuthState.Authorized;
            }
            catch (MfaAuthException e) when (e.AuthState == MfaAuthStateEnum.PinRequired || e.AuthState == MfaAuthStateEnum.NeedTotpPin)
            {
                AuthState = e.AuthState == MfaAuthStateEnum.NeedTotpPin ? AccountAuthState.Totp : AccountAuthState.Mfa;
                throw;
            }
        }
    }
}
