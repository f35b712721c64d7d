using System.ComponentModel;

namespace VALSAFEN.Client.Core.AppServices
{
    /// <summary>
    /// Multi-factor authentications pin type
    /// </summary>
    public enum MfaPinType
    {
        /// <summary>
        /// The Description text is what users see for each pin type; None means no MFA pin is
        /// needed.
        /// </summary>
        [Description("None")] None = 0,

        [Description("Email/SMS")] EmailSms = 1,

        [Description("TOTP")] Totp = 2,

        // 039 MfaAuthViewModel's name for the emailed/texted PIN.
        Pin = EmailSms
    }
}
