/*
 * Signs in with the login and password given at construction and stores the returned identity in
 * the shared client holder, where later commands read it; any exception becomes an ErrSignIn
 * result carrying the exception message.
 */
using VALSAFEN.SDK;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using System;

namespace OlbConnector
{
    class CommandHandlerLogin : OlbConnector.CommandHandler
    {
        string m_login;
        string m_password;

        public CommandHandlerLogin(string login, string password)
        {
            m_login = login;
            m_password = password;
        }

        public override Error Handle()
        {
            var request = new SignInRequest()
                {
                    Credentials = new CredentialsContract { Login = m_login, Password = m_password }
                };

            try
            {
                var response = NorvolorClient.Get().SignIn(request);
                // Only reached when SignIn did not throw, so a failed sign-in leaves any earlier
                // identity in place.
                NorvolorClient.SetIdentity(response.Identity);
            }
            catch (System.Exception e)
            {
                return new Error(ErrCode.ErrSignIn, e.Message);
            }
            return Error.Ok();
        }

    }
}
