using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Engines.Recovery.Exceptions
{
    /// <summary>
    /// The account's backup server changed while a recovery was downloading from it.
    /// </summary>
    [Serializable]
    public class RecoveryServerChangedException : VALSAFENException
    {
        public RecoveryServerChangedException() { }
        protected RecoveryServerChangedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
