using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Engines.Recovery.Exceptions
{
    /// <summary>
    /// A file could not be downloaded after all retries.
    /// </summary>
    [Serializable]
    public class FileRecoveryFailedException : VALSAFENException
    {
        public FileRecoveryFailedException() { }
        public FileRecoveryFailedException(string message, Exception inner) : base(message, inner) { }
        protected FileRecoveryFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
