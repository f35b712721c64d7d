using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Properties;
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

        /// <summary>
        /// Builds the exception without throwing it, so the caller decides where to throw. The
        /// message depends on both the auth state and the PIN type.
        /// </summary>
        public static Exception MfaAuthFailed(MfaAuthStateEnum mfaAuthState, MfaPinType? pinType)
        {
            return new MfaAuthException(GetMessage(mfaAuthState, pinType), mfaAuthState);
        }

        private static string GetMessage(MfaAuthStateEnum authState, MfaPinType? pinType)
        {
            switch (authState)
            {
                // Granted and NotTrusted give an empty message rather than falling through to the
                // unknown-state text.
                case MfaAuthStateEnum.Granted: return String.Empty;
                case MfaAuthStateEnum.NotTrusted: return String.Empty;
                case MfaAuthStateEnum.MFARestricted: return Resources.MfaAuthException_AdminAuthTokenIsInvalidPleaseContactProductSupport;
                case MfaAuthStateEnum.Unavailable: return Resources.MfaAuthException_YourAccountRequiresPINAuthenticationUnfortunatelyWeCannotCompleteMFAChecksNowYourMFAServerIsDownOrNotConfiguredProperly;
                // When the PIN type is null, or is neither EmailSms nor Totp, this case breaks out
                // and the unknown-state message that names the state is used.
                case MfaAuthStateEnum.InvalidPin: 
                   if (pinType.HasValue && pinType.Value == MfaPinType.EmailSms)
                        return Resources.MfaAuthException_YourAccountRequresPINAuthentication;
                    else if (pinType.HasValue && pinType.Value == MfaPinType.Totp)
                       return Resources.TotpAuthException_YourAccountRequresCodeAuthentication;
                    break;
                // Every PIN type other than Totp, including null, gets the general invalid-code
                // text.
                case MfaAuthStateEnum.AccessDenied: 
                    if (pinType.HasValue && pinType.Value == MfaPinType.Totp)
                        return Resources.TotpAuthException_YouEnteredInvalidCode;
                    else
                        return Resources.MfaAuthException_YouEnteredInvalidCode;
                // Both states share the generic "contact support" text.
                case MfaAuthStateEnum.ExceedPinInputAttempts: return Resources.MfaAuthException_UnknownMFAErrorPleaseContactProductSupport;
                case MfaAuthStateEnum.MfaServerIsNotReady: return Resources.MfaAuthException_UnknownMFAErrorPleaseContactProductSupport;
            }

            // Reached for states with no case and for InvalidPin with no matching PIN type. The
            // enum value is formatted into the message.
            return String.Format(Resources.MfaAuthException_UnknownMFAAutuorizationState0, authState);
        }
    }
}
