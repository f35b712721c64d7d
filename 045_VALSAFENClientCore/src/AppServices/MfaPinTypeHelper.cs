/*
 * Maps an MFA authentication state to a pin type for AuthenticateResult's state-based constructor.
 * OtpEmailSms and Totp map directly, and every other state becomes None.
 */
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

namespace VALSAFEN.Client.Core.AppServices
{
    /// <summary>
    /// Helper class to convert MfaAuthStateEnum to MfaPinType
    /// </summary>
    public static class MfaPinTypeHelper
    {
        public static MfaPinType ToMfaPinType(this MfaAuthStateEnum state)
        {
            return state switch
            {
                MfaAuthStateEnum.OtpEmailSms => MfaPinType.EmailSms,
                MfaAuthStateEnum.Totp => MfaPinType.Totp,
                _ => MfaPinType.None,
            };
        }
    }
}
