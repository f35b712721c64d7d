/*
 * Asynchronously produces Credentials for a user name, using the given IAuth service and
 * cancellation token.
 */
using VALSAFEN.Client.Core.AccountManagement.User;
using System.Threading;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.AccountManagement;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.AppServices
{
    public interface ISingleSignOnAuthenticator
    {
        Task<Credentials> Authenticate(string userName, IAuth authService, CancellationToken cancel);
    }
}
