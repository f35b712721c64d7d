using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Recovery
{
    /// <summary>
    /// A restore of the older queue failed as a whole (e.g. some files of a folder could not be restored).
    /// </summary>
    [Serializable]
    public class RecoveryException : VALSAFENException
    {
        public RecoveryException(string message) : base(message) { }
        protected RecoveryException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
