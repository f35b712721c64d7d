/*
 * Contract of the authentication service the account code calls. It covers issuing auth tokens,
 * logging in with an MFA pin and an executor token, requesting pins, and reading licenses and
 * account information. It also covers pre-authenticating application and backup users and fetching
 * the AccountPasswordAsAdmin result for a login-as user name.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using DorbeVex.ObraLio.Contracts;
using static System.Object;
using static System.String;

namespace VALSAFEN.Client.Core.AccountManagement
{
    public interface IAuth
    {
        /// <summary>
        /// Account.RenewAuthToken calls this with sendClientInfo set to true.
        /// </summary>
        string GetAuthToken(Credentials credentials, bool sendClientInfo = false);

        /// <summary>
        /// Login user, return account
        /// </summary>
        User.Account Auth(Credentials credentials, MfaPin mfaPin, string mfaExecutorAuthToken);

        /// <summary>
        /// Request mfa pin
        /// </summary>
        RequestPinInfo RequestPin(string serverAuthToken);

        List<ProductLicense> GetLicenses(Credentials credentials);

        User.Account GetAccountForUser(Credentials credentials);

        GetAccountInfoResult GetAccountInfoResultForUser(Credentials credentials);

        AuthService.AccountPasswordAsAdmin GetPasswordForLoginAsUserName(Credentials credentials, string loginAsUsername);

        AuthenticateResult PreAuthenticateOfApplicationUser(Credentials credentials);

        AuthenticateResult PreAuthenticateOfBackupUser(Credentials credentials, string mfaExecutorAuthToken);
    }
}
