using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// The background agent could not be reached after a reconnect attempt (AgentServiceClient);
    /// the options pages catch it and tell the user the service is offline.
    /// </summary>
    [Serializable]
    public class AgentOfflineException : VALSAFENException
    {
        public AgentOfflineException() : base("The backup service is not reachable.")
        {
        }
    }
}
