using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// AgentServiceClient could not reach the backup service (one reconnect attempt failed); the
    /// options pages catch it and tell the user the service is not running.
    /// </summary>
    [Serializable]
    public class AgentOfflineException : VALSAFENException
    {
        public AgentOfflineException() : base("The backup service cannot be reached.")
        {
        }
    }
}
