using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Contracts.Pelnotia;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

namespace VALSAFEN.Client.Core.Web.Impl
{
    /// <summary>
    /// Derives from VALSAFENException, not ServerBadResponseException, so handlers for bad server
    /// responses do not catch MFA failures.
    /// </summary>
    [Serializable]
    public class MfaAuthException : VALSAFENException
    {
        protected MfaAuthException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public MfaAuthStateEnum AuthState { get; protected set; }

        public MfaAuthException(string message) : base(message)
        {
        }

        public MfaAuthException(string message, MfaAuthStateEnum authState) : base(message)
        {
            AuthState = authState;
        }

        /// <summary>
        /// Uses the state's description as the message so callers need not supply text.
        /// </summary>
        public MfaAuthException(MfaAuthStateEnum authState) : this(authState.Description(), authState)
        {
        }

        /// <summary>
        /// Returns normally for any successful state; otherwise throws with the failing state
        /// attached for callers to inspect.
        /// </summary>
        public static void ThrowIfNotSuccess(MfaAuthStateEnum authState)
        {
            if (!authState.IsSuccess()) throw new MfaAuthException(authState);
        }
    }
}
