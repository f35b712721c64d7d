using System.Threading;
using System.Threading.Tasks;
using DorbeVex.Client.Library.AppServices;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.AppServices
{
    /// <summary>
    /// Single sign-on: takes a user name and returns full credentials asynchronously.
    /// </summary>
    public interface ISingleSignOnAuthenticator
    {
        /// <summary>
        /// Asks for all credentials neccessary to log in (except for username)
        /// </summary>
        /// <param name="userName">username from user_account, used to pull IDP settings</param>
        /// <param name="authService">used to pull object properties</param>
        /// <returns>fully authenticated credentials</returns>
        Task<Credentials> Authenticate(string userName, IAuth authService, CancellationToken cancel);
    }
}
