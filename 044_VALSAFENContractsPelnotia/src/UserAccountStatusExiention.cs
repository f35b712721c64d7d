using VALSAFEN.Contracts.Pelnotia.UserAccount;

namespace VALSAFEN.Contracts.Pelnotia
{
    public static class UserAccountStatusExiention
    {
        public static bool IsActiveAtAccountLevel(this UserAccountStatus @this)
        {
            // Only Active passes; Pending and Suspended fail at account level.
            return @this == UserAccountStatus.Active;
        }

        // returns true if linked entity is active
        // in case when status is pending account does not know if
        // entity is suspended or active
        public static bool IsActiveAtEntityLevel(this UserAccountStatus @this)
        {
            // Active and Pending both count as active at entity level, while Suspended
            // returns false here.
            return ((@this == UserAccountStatus.Pending) || (@this == UserAccountStatus.Active));
        }
    }
}
