/*
 * Adds a SignIn extension to INorvolorClient. It builds a SignInRequest from the account's
 * credentials through CredentialsHelper.Create and returns the client's response.
 */
using VALSAFEN.SDK;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Contracts.DataContracts.Responses;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Tools;

namespace DorbeVex.Client.Library.Tools.SDK
{
    public static class SDKExtensions
    {
        public static SignInResponse SignIn(this INorvolorClient client, Account account) => client.SignIn(new SignInRequest
        {
            Credentials = CredentialsHelper.Create(account.Credentials)
        });
    }
}
