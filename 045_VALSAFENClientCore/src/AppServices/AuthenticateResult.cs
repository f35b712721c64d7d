using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.AppServices
{
    /// <summary>
    /// Contains the result from anonymous, windows or sso authentication.
    /// </summary>
    public struct AuthenticateResult
    {
        /// <summary>
        /// Holds the credentials and pin type from any login path; default(AuthenticateResult) has
        /// null credentials.
        /// </summary>
        public AuthenticateResult(Credentials credentials, MfaPinType pinType)
        {
            Credentials = credentials;
            MfaPinType = pinType;
        }

        /// <summary>
        /// States without a pin map to MfaPinType.None.
        /// </summary>
        public AuthenticateResult(Credentials credentials, MfaAuthStateEnum state)
        {
            Credentials = credentials;
            MfaPinType = state.ToMfaPinType();
        }

        /// <summary>
        /// Credentials to be used to post save set.
        /// </summary>
        public Credentials Credentials { get; }

        /// <summary>
        /// MFA pin type, if user is not logged in to MFA then should be "None".
        /// </summary>
        public MfaPinType MfaPinType { get; }
    }
}
