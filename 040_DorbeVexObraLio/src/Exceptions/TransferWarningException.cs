using VALSAFEN.Client.Core.Exceptions;
using System;

namespace DorbeVex.ObraLio.Exceptions {
    /// <summary>
    /// Exception that is being thrown on a transfer warning. This error qualifies for a backup retry.
    /// </summary>
    [Serializable]
    public class TransferWarningException : RestransferException {
        /// <summary>
        /// Default exception constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        public TransferWarningException(string message)
            : base(message) {
        }
        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="info">Serialization info object.</param>
        /// <param name="context">Streaming conxtext.</param>
        protected TransferWarningException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
