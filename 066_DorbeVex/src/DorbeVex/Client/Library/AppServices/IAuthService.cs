/*
 * Declares the authentication contract the client codes against: token retrieval, credential
 * sign-in with an optional PIN and token, PIN requests, administrator sign-in under another
 * username, and license and account lookups keyed by username and password.
 */
using System.Collections.Generic;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using DorbeVex.Client.Library.Core.User;

namespace DorbeVex.Client.Library.AppServices {
    public interface IAuthService {
        string GetAuthToken(string username, string pwd, bool sendClientInfo = false);

        Account Auth(string username, string pwd, string pin = null, string token = null);

        RequestPinInfo RequestPin(string token);

        Account AuthAsAdmin(string login, string password, string loginAsUsername, string pin, string token);

        List<ProductLicense> GetLicenses (string username, string pwd);

        /// <summary>
        /// Sets mfaPinRequired as a second result alongside the returned AuthRecord.
        /// </summary>
        AuthRecord PreAuthenticate (string userName, string pwd, bool onlybackupUser, out bool
            mfaPinRequired);

        Account GetAccountForUser (string username, string pwd);

        AccountInfo GetAccountInfoForUser (string username, string pwd, string token);

        GetAccountInfoResult GetAccountInfoResultForUser (string username, string pwd, string token);
    }
}
