/*
 * Read-only pair of credentials and an MFA PIN type; one constructor stores the PIN type as given,
 * the other derives it from an MFA auth state.
 */
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.AppServices
{
    public readonly struct AuthenticateResult
    {
        private readonly Credentials credentials;

        private readonly MfaPinType mfaPinType;

        public AuthenticateResult(
            Credentials credentials,
            MfaPinType pinType)
        {
            this.credentials = credentials;
            mfaPinType = pinType;
        }

        public AuthenticateResult(
            Credentials credentials,
            MfaAuthStateEnum state)
        {
            this.credentials = credentials;
            // The auth state is converted through MfaPinTypeHelper, so only the resulting PIN type
            // is kept.
            mfaPinType = MfaPinTypeHelper.ToMfaPinType(state);
        }

        public readonly Credentials Credentials => credentials;

        public readonly MfaPinType MfaPinType => mfaPinType;
    }
}
