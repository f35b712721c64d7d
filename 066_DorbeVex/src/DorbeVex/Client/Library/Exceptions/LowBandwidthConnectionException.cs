/*
 * Serializable exception built from a message alone. Because of its base class, any handler that
 * catches RestransferException also catches this type. The protected constructor supports
 * deserialization.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace DorbeVex.Client.Library.Exceptions
{
    /// <summary>
    /// Derives from RestransferException rather than from VALSAFENException.
    /// </summary>
    [Serializable]
    public class LowBandwidthConnectionException : RestransferException
    {
        public LowBandwidthConnectionException(string msg) : base(msg)
        {
        }

        protected LowBandwidthConnectionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
