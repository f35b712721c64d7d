/*
 * Builds login info for a hub connection from stored credentials. The constructor rejects a null
 * credentials or auth service. Each GetNewLoginInfo call asks the auth service for a token for
 * those credentials and pairs it with the installation ID from the shared Config instance.
 */
using System;
using VALSAFEN.Contracts.RemoteControl;
using VALSAFEN.Utils.Rc;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.ObraLio.Contracts;


namespace DorbeVex.ObraLio.RemoteControl
{
    public class RemoteControlCookiesProvider : BaseHubCookiesProvider<AccountHubAuthInfo>
    {
        public RemoteControlCookiesProvider(Credentials credentials, IAuth authService)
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
        /// Requests a new token on every call and caches nothing, so each result reflects what the
        /// auth service returns at that moment.
        /// </summary>
        public override AccountHubAuthInfo GetNewLoginInfo()
        {
            string authToken = _authService.GetAuthToken(_credentials);
            return new AccountHubAuthInfo
            {
                BackupAccountAuthToken = authToken,
                InstallationID = Config.Instance.InstallationId.ToString()
            };
        }


        #region Data Members

        private readonly Credentials _credentials;
        private readonly IAuth _authService;

		#endregion
    }
}
