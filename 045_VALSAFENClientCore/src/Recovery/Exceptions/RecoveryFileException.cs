using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Recovery
{
    /// <summary>
    /// One file of the older restore queue could not be restored; the message names the file.
    /// </summary>
    [Serializable]
    public class RecoveryFileException : VALSAFENException
    {
        public RecoveryFileException(string message, Exception inner) : base(message, inner) { }
        protected RecoveryFileException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
