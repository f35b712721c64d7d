/*
 * Maps Products values to the names shown to users.
 */
using VALSAFEN.Contracts.Pelnotia.UserAccount;

namespace VALSAFEN.Contracts.Pelnotia
{
    public static class ProductsExtentions
    {
        public static string DisplayedName(this Products @this)
        {
            // Only the two listed products get custom names; every other value shows its enum
            // member name unchanged.
            switch (@this)
            {
                case Products.FendalioDiskImage:
                    return "MidaBex v3";
                case Products.FendalioDiskImageV5:
                    return "MidaBex v5";
                default:
                    return @this.ToString();
            }
        }
    }
}
