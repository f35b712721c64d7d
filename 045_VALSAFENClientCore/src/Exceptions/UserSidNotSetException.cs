using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// A policy folder holds a %placeholder% that is resolved against the account's Windows user
    /// profile, and the account has no SID to find that profile by.
    /// </summary>
    [Serializable]
    public class UserSidNotSetException : VALSAFENException
    {
        public UserSidNotSetException() : base("The account's user SID is not set.")
        {
        }
    }
}
