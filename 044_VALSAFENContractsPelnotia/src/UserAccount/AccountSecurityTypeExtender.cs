/*
 * Converts an AccountSecurityType to its underlying integer ID by casting.
 */
namespace VALSAFEN.Contracts.Pelnotia.UserAccount;

public static class AccountSecurityTypeExtender
{
    public static int ToID(this AccountSecurityType value)
    {
        return (int)value;
    }
}
