using System;
using VALSAFEN.Contracts.RemoteControl;
using VALSAFEN.Utils.Rc;
using DorbeVex.Client.Library.AppServices;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Common;


namespace DorbeVex.ObraLio.RemoteControl
{
    public class RemoteControlCookiesProvider : BaseHubCookiesProvider<AccountHubAuthInfo>
    {
        /// <summary>
        /// Both dependencies are required; a null argument throws ArgumentNullException here rather
        /// than failing later when login info is requested.
        /// </summary>
        public RemoteControlCookiesProvider(UserCredentials credentials, IAuthService authService)
        {
            if (credentials == null)
            {
                throw new ArgumentNullException("credentials");
            }
            if (authService == null)
            {
                throw new ArgumentNullException("authService");
            }
            _authService = authService;
            _credentials = credentials;
        }


        /// <summary>
        /// Fetches a fresh token on every call from the stored login and password, so credentials
        /// must stay valid for the provider's lifetime.
        /// </summary>
        public override AccountHubAuthInfo GetNewLoginInfo()
        {
            string authToken = _authService.GetAuthToken(_credentials.Login, _credentials.Password);
            return new AccountHubAuthInfo
            {
                BackupAccountAuthToken = authToken,
                InstallationID = Config.Instance.InstallationId.ToString()
            };
        }


        #region Data Members

        private readonly UserCredentials _credentials;
        private readonly IAuthService _authService;

		#endregion
    }
}
