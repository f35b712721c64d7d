using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Engines.Recovery.Exceptions
{
    /// <summary>
    /// A backed-up file version that cannot be decrypted, unzipped or merged; retrying will not help.
    /// </summary>
    [Serializable]
    public class FileVersionIsMalformedException : VALSAFENException
    {
        public FileVersionIsMalformedException(string message) : base(message) { }
        public FileVersionIsMalformedException(string message, Exception inner) : base(message, inner) { }
        protected FileVersionIsMalformedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
