using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Raised when a child is added to or removed from a terminal (leaf) unit.
    /// </summary>
    [Serializable]
    public class InvalidTerminalNodeOperationException : VALSAFENException
    {
        public InvalidTerminalNodeOperationException(string message) : base(message)
        {
        }
    }
}
