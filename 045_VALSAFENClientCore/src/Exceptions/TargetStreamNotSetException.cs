using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Raised when an upload stream is written before its target stream is set.
    /// </summary>
    [Serializable]
    public class TargetStreamNotSetException : VALSAFENException
    {
    }
}
