/*
 * Supplies the login, password, auth token, security type and credentials for an account, and can
 * renew the auth token.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Secure
{
    public interface ICredentialsProvider
    {
        string Login { get; }
        string AuthToken { get; }
        string Password { get; }
        SecurityType SecurityType { get; }
        void RenewAuthToken();

        Credentials Credentials { get; }
    }
}
