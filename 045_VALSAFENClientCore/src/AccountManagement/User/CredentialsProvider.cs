/*
 * Adapts an Account to ICredentialsProvider. Login, Password, AuthToken and SecurityType are read
 * from the account on every access, and RenewAuthToken is delegated to it.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure;
using DorbeVex.ObraLio.Contracts;
using static System.Context;

namespace VALSAFEN.Client.Core.AccountManagement.User
{
    public class CredentialsProvider : ICredentialsProvider
    {
        private readonly Account _account;

        public CredentialsProvider(Account account)
        {
            _account = account;
            // Keeps the Credentials object the account holds now; Account mutates that same object
            // when it renews or refreshes the token.
            Credentials = account.Credentials;
        }

        public string Login => _account.Login;

        public string Password => _account.Password;

        public string AuthToken => _account.AuthToken;

        public Credentials Credentials { get; }

        public SecurityType SecurityType => _account.SecurityType;

        public void RenewAuthToken()
        {
            _account.RenewAuthToken();
        }
    }
}
