/*
 * Small extension predicates that turn service result codes and statuses into booleans, plus an
 * integer range check.
 */
using System.Resources;
using System.Security.Cryptography;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Pelnotia.UserAccount;

namespace VALSAFEN.Contracts.Pelnotia
{
    public static class Extensions
    {
        public static bool IsSuccess(this GetAccountInfoResultEnum re)
        {
            return re == GetAccountInfoResultEnum.Success;
        }

        /// <summary>
        /// Disabled counts as success as well as Ok, so every other state, such as NeedPin, is a
        /// failure.
        /// </summary>
        public static bool IsSuccess(this MfaAuthStateEnum authState)
        {
             return authState == MfaAuthStateEnum.Ok || authState == MfaAuthStateEnum.Disabled;
        }

        public static bool IsActive(this UserAccountStatus status)
        {
            return status == UserAccountStatus.Active;
        }

        /// <summary>
        /// Both bounds are exclusive: 5.Between(1, 10) is true, but 1.Between(1, 10) and
        /// 10.Between(1, 10) are false.
        /// </summary>
        public static bool Between(this int value, int min, int max)
        {
            return value > min && value < max;
        }
    }
}
