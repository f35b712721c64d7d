using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// The server refused the session token (expired or invalid); callers renew the token and call
    /// again (AuthHelper.CallWithTokenRenew).
    /// </summary>
    [Serializable]
    public class InvalidAuthTokenException : VALSAFENException
    {
        public InvalidAuthTokenException() : base("The authentication token is invalid or has expired.")
        {
        }

        public InvalidAuthTokenException(string message) : base(message)
        {
        }
    }
}
