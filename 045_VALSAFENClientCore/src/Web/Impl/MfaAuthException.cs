/*
 * Represents a multi-factor authentication failure together with the MfaAuthStateEnum that caused
 * it. Callers can use ThrowIfNotSuccess, which throws for any non-success state and uses the
 * state's Description text as the message. They can also use MfaAuthFailed, which builds a
 * localized resource message from both the state and the entered PIN type. GetMessage maps known
 * failure states to resources and falls back to a formatted unknown-state message for anything
 * else.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.AppServices;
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

        /// <summary>
        /// Left at the enum's default value when the message-only constructor is used.
        /// </summary>
        public MfaAuthStateEnum AuthState { get; protected set; }

        public MfaAuthException(string message) : base(message)
        {
        }

        public MfaAuthException(string message, MfaAuthStateEnum authState) : base(message)
        {
            AuthState = authState;
        }

        /// <summary>
        /// Uses the state's Description text as the message. ThrowIfNotSuccess goes through this
        /// constructor.
        /// </summary>
        public MfaAuthException(MfaAuthStateEnum authState) : this(authState.Description(), authState)
        {
        }

        /// <summary>
        /// Returns quietly for success states. Other states throw with the Description text rather
        /// than the PIN-type-aware wording from GetMessage.
        /// </summary>
        public static void ThrowIfNotSuccess(MfaAuthStateEnum authState)
        {
            if (!authState.IsSuccess()) throw new MfaAuthException(authState);
        }

        /// <summary>
        /// Builds the exception without throwing it, so the caller decides where to throw. The
        /// message depends on both the auth state and the PIN type the user entered.
        /// </summary>
        public static Exception MfaAuthFailed(MfaAuthStateEnum mfaAuthState, MfaPinType? pinType)
        {
            return new MfaAuthException(GetMessage(mfaAuthState, pinType), mfaAuthState);
        }

        private static string GetMessage(MfaAuthStateEnum authState, MfaPinType? pinType)
        {
            switch (authState)
            {
                case MfaAuthStateEnum.ExecutorTokenIsInvalid: return Resources.MfaAuthException_AdminAuthTokenIsInvalidPleaseContactProductSupport;
                case MfaAuthStateEnum.MfaSrvIsDown: return Resources.MfaAuthException_YourAccountRequiresPINAuthenticationUnfortunatelyWeCannotCompleteMFAChecksNowYourMFAServerIsDownOrNotConfiguredProperly;
                // NeedPin and NeedValidPin use the TOTP wording only when pinType is Totp. A null
                // pinType or any other PIN type gets the PIN wording.
                case MfaAuthStateEnum.NeedPin:
                    return pinType == MfaPinType.Totp
                        ? Resources.TotpAuthException_YourAccountRequresCodeAuthentication
                        : Resources.MfaAuthException_YourAccountRequresPINAuthentication;
                case MfaAuthStateEnum.NeedTotpPin: return Resources.TotpAuthException_YourAccountRequresCodeAuthentication;
                case MfaAuthStateEnum.NeedValidPin:
                    return pinType == MfaPinType.Totp
                        ? Resources.TotpAuthException_YouEnteredInvalidCode
                        : Resources.MfaAuthException_YouEnteredInvalidCode;
                case MfaAuthStateEnum.UnexpectedError: return Resources.MfaAuthException_UnknownMFAErrorPleaseContactProductSupport;
            }

            // Reached for every state without a case above, including success states.
            // String.Format inserts the enum value's name at placeholder 0.
            return String.Format(Resources.MfaAuthException_UnknownMFAAutuorizationState0, authState);
        }
    }
}
