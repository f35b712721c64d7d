/*
 * Turns the two server result codes that mean rejected credentials, invalid password and remote
 * access denied, into InvalidAuthTokenException, the exception AuthHelper's retry path catches to
 * renew the token. Every other code returns normally.
 */
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Client.Core.Secure
{
    public static class ResultCodeExtensions
    {
        public static void ThrowIfInvalidToken(this MethodResult methodResult)
        {
            // A null result counts as nothing to check and returns quietly.
            if (methodResult == null) return;

            if (methodResult.ResultCode == ResultCode.InvalidPasswordProvided
                || methodResult.ResultCode == ResultCode.RemoteServerAccessDenied)
            {
                //Invalid password exception or remote Server access denied
                throw new InvalidAuthTokenException();
            }
        }

        public static void ThrowIfInvalidToken(this ResultCode result)
        {
            if (result == ResultCode.InvalidPasswordProvided
                || result== ResultCode.RemoteServerAccessDenied)
            {
                throw new InvalidAuthTokenException();
            }
        }
    }
}
