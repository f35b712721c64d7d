/*
 * Declares the authentication calls the client makes with a Credentials value. They cover getting
 * an auth token, authenticating with an MfaPin, requesting a pin with a server token, and loading
 * licenses and account data. They also let an administrator fetch the password for another user
 * name. Implementations decide the call order and how long tokens stay valid.
 */
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.Pelnotia;
using DorbeVex.Client.Library.AppServices;

namespace DorbeVex.Client.Library.AppServices
{
	public interface IAuth
	{
		string GetAuthToken(Credentials credentials, bool sendClientInfo = false);

		Account Auth(Credentials credentials, MfaPin mfaPin, string mfaExecutorAuthToken);

		RequestPinInfo RequestPin(string serverAuthToken);

		List<ProductLicense> GetLicenses(Credentials credentials);

		Account GetAccountForUser(Credentials credentials);

		/// <summary>
		/// Gets the account for user, and loads LoginAsUserAccountId in account.LoginAsUserAccount.
		/// </summary>
		GetAccountInfoResult GetAccountInfoResultForUser(Credentials credentials);

		AuthService.AccountPasswordAsAdmin GetPasswordForLoginAsUserName(Credentials credentials, string loginAsUsername);

        /// <summary>
        /// Of the two pre-authenticate calls, only the backup-user one also takes an
        /// mfaExecutorAuthToken.
        /// </summary>
        AuthenticateResult PreAuthenticateOfApplicationUser(Credentials credentials);
        AuthenticateResult PreAuthenticateOfBackupUser(Credentials credentials, string mfaExecutorAuthToken);
    }
}
