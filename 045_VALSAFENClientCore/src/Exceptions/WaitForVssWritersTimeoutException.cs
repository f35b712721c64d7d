using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// The VSS writers were not gathered in time (or the wait was cancelled) before a snapshot.
    /// </summary>
    [Serializable]
    public class WaitForVssWritersTimeoutException : VALSAFENException
    {
        public WaitForVssWritersTimeoutException() : base("Timed out waiting for the VSS writers.")
        {
        }
    }
}
