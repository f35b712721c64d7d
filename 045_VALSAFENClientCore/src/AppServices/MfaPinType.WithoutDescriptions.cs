/*
 * Kinds of MFA pin: none, email or SMS, or TOTP.
 */
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.AppServices
{
    public enum MfaPinType
    {
        None,
        EmailSms,
        Totp
    }
}
