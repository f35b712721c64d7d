using VALSAFEN.Client.Core.Exceptions;
using System;

namespace DorbeVex.ObraLio.Exceptions {
    /// <summary>
    /// Exception that is being thrown when communication breaks down. This error qualifies for a backup retry.
    /// </summary>
    [Serializable]
    public class TransferCommunicationException : RestransferException {
        /// <summary>
        /// Default exception constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="inner">Inner exception.</param>
        public TransferCommunicationException(string message, Exception inner)
            : base(message, inner) {
        }
        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="info">Serialization info object.</param>
        /// <param name="context">Streaming conxtext.</param>
        protected TransferCommunicationException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
