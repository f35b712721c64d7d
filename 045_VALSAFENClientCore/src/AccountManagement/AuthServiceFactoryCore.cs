/*
 * Factory that hands out a new AuthService each time IAuth is requested.
 */
using VALSAFEN.Client.Core.AppServices;

namespace VALSAFEN.Client.Core.AccountManagement
{
    public class AuthServiceFactoryCore : IAuthServiceFactory
    {
        public IAuth Create()
        {
            return new AuthService();
        }
    }
}
