using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// The account info cannot be read again: there is neither a password nor an auth token to
    /// sign in with. Callers let it through where they swallow other refresh errors.
    /// </summary>
    [Serializable]
    public class UnableToRefreshAccountInfoException : VALSAFENException
    {
        public UnableToRefreshAccountInfoException() : base("Unable to refresh account info: no password and no auth token.")
        {
        }
    }
}
