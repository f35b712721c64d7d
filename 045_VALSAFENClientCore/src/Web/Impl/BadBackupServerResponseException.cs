using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// The backup (storage) server answered, but with a result the call cannot go on with.
    /// </summary>
    [Serializable]
    public class BadBackupServerResponseException : ServerBadResponseException
    {
        public BadBackupServerResponseException(string message) : base(message) { }
    }
}
