/*
 * Builds an exception for failed multi-factor authentication that keeps the MFA state next to a
 * localized message. Callers go through MfaAuthFailed. It asks GetMessage to pick the resource
 * text from the state and, for some states, from the PIN type, and then wraps that text and the
 * state in a new instance.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Client.Core.Exceptions;
using DorbeVex.Client.Library.AppServices;
using DorbeVex.Client.Library.Properties;

namespace DorbeVex.Client.Library.Exceptions
{
    [Serializable]
    public class MfaAuthException : VALSAFENException
    {
        public MfaAuthException(string message, MfaAuthStateEnum authState)
            : base(message)
        {
            AuthState = authState;
        }

        protected MfaAuthException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public MfaAuthStateEnum AuthState { get; protected set; }

        /// <summary>
        /// The declared return type is Exception, not MfaAuthException, so a caller that needs
        /// AuthState must cast to or catch the concrete type.
        /// </summary>
        public static Exception MfaAuthFailed(MfaAuthStateEnum mfaAuthState, MfaPinType? pinType)
        {
            return new MfaAuthException(GetMessage(mfaAuthState, pinType), mfaAuthState);
        }

        private static string GetMessage(MfaAuthStateEnum authState, MfaPinType? pinType)
        {
            switch (authState)
            {
                // Granted and NotTrusted produce an empty message instead of resource text.
                case MfaAuthStateEnum.Granted: return String.Empty;
                case MfaAuthStateEnum.NotTrusted: return String.Empty;
                case MfaAuthStateEnum.MFARestricted: return Resources.MfaAuthException_AdminAuthTokenIsInvalidPleaseContactProductSupport;
                case MfaAuthStateEnum.Unavailable: return Resources.MfaAuthException_YourAccountRequiresPINAuthenticationUnfortunatelyWeCannotCompleteMFAChecksNowYourMFAServerIsDownOrNotConfiguredProperly;
                case MfaAuthStateEnum.InvalidPin: 
                   // The InvalidPin wording depends on the PIN type. A null pinType, or any type
                   // other than EmailSms or Totp, reaches the break and falls to the generic
                   // unknown-state message below.
                   if (pinType.HasValue && pinType.Value == MfaPinType.EmailSms)
                        return Resources.MfaAuthException_YourAccountRequresPINAuthentication;
                    else if (pinType.HasValue && pinType.Value == MfaPinType.Totp)
                       return Resources.TotpAuthException_YourAccountRequresCodeAuthentication;
                    break;
                // AccessDenied uses the TOTP wording only when pinType is Totp. A null or any
                // other PIN type gets the general wording.
                case MfaAuthStateEnum.AccessDenied: 
                    if (pinType.HasValue && pinType.Value == MfaPinType.Totp)
                        return Resources.TotpAuthException_YouEnteredInvalidCode;
                    else
                        return Resources.MfaAuthException_YouEnteredInvalidCode;
                case MfaAuthStateEnum.ExceedPinInputAttempts: return Resources.MfaAuthException_UnknownMFAErrorPleaseContactProductSupport;
                case MfaAuthStateEnum.MfaServerIsNotReady: return Resources.MfaAuthException_UnknownMFAErrorPleaseContactProductSupport;
            }

            // Reached by states not matched above and by an unresolved InvalidPin. For example,
            // InvalidPin with a null pinType ends here, and the state value is formatted into the
            // resource template.
            return String.Format(Resources.MfaAuthException_UnknownMFAAutuorizationState0, authState);
        }
    }
}
