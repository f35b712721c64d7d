/*
 * Defines account control settings as a Flags enum backed by long, so one value holds several
 * settings joined by bitwise OR and each is tested by masking its bit.
 */
using System;

namespace Jalderia.ObjectModel.Ad
{
    [Serializable]
    [Flags]
    public enum UserAccountControl : long
    {
        /// <summary>
        /// UNKNOWN is zero, the value with no bits set, so HasFlag(UNKNOWN) is true for every value
        /// and cannot be used to detect it.
        /// </summary>
        UNKNOWN                            = 0x00,
        SCRIPT                             = 0x01,
        ACCOUNTDISABLE                     = 0x02,
        HOMEDIR_REQUIRED                   = 0x08,
        LOCKOUT                            = 0x010,
        PASSWD_NOTREQD                     = 0x020,
        PASSWD_CANT_CHANGE                 = 0x040,
        ENCRYPTED_TEXT_PWD_ALLOWED         = 0x080,
        TEMP_DUPLICATE_ACCOUNT             = 0x0100,
        /// <summary>
        /// For example ACCOUNTDISABLE | NORMAL_ACCOUNT is 0x02 | 0x200 = 0x202, and (value &amp;
        /// ACCOUNTDISABLE) != 0 then picks out the disabled bit.
        /// </summary>
        NORMAL_ACCOUNT                     = 0x0200,
        INTERDOMAIN_TRUST_ACCOUNT          = 0x0800,
        WORKSTATION_TRUST_ACCOUNT          = 0x01000,
        SERVER_TRUST_ACCOUNT               = 0x02000,
        DONT_EXPIRE_PASSWORD               = 0x010000,
        MNS_LOGON_ACCOUNT                  = 0x020000,
        SMARTCARD_REQUIRED                 = 0x040000,
        TRUSTED_FOR_DELEGATION             = 0x080000,
        NOT_DELEGATED                      = 0x0100000,
        USE_DES_KEY_ONLY                   = 0x0200000,
        DONT_REQ_PREAUTH                   = 0x0400000,
        PASSWORD_EXPIRED                   = 0x0800000,
        TRUSTED_TO_AUTH_FOR_DELEGATION     = 0x01000000,
    }
}
