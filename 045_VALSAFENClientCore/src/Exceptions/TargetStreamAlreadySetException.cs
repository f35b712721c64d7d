using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Raised when an upload stream is given its target stream a second time.
    /// </summary>
    [Serializable]
    public class TargetStreamAlreadySetException : VALSAFENException
    {
    }
}
