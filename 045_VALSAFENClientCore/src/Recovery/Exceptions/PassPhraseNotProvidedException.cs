/*
 * Declares a serializable exception for a missing pass phrase; the protected constructor lets the
 * base class rebuild it during deserialization.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Engines.Recovery.Exceptions {
    [Serializable]
    public class PassPhraseNotProvidedException : VALSAFENException {
        public PassPhraseNotProvidedException() {
        }

        protected PassPhraseNotProvidedException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
    }
}
