/*
 * Orders payment frequencies: Less is true only for Monthly against Annual, and false for every
 * other pair, including equal ones.
 */
namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
    public static class PaymentFrequencyHelper
    {
        public static bool Less(this PaymentFrequency source, PaymentFrequency compareTo)
        {
            return (source == PaymentFrequency.Monthly) && (compareTo == PaymentFrequency.Annual);
        }
    }
}
