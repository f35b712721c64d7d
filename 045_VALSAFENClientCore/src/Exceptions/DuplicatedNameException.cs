using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Raised when a folder of the file tree already holds a node of the same kind and name.
    /// </summary>
    [Serializable]
    public class DuplicatedNameException : VALSAFENException
    {
        public DuplicatedNameException(string message) : base(message)
        {
        }
    }
}
