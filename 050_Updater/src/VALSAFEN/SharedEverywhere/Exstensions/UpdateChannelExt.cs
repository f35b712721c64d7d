/*
 * Turns a percentage range, given as fractions of one, into the hashcode bounds of an account-name
 * prerequisite by scaling int.MaxValue.
 */
using static Updater.VersionDescription;

namespace VALSAFEN.SharedEverywhere.Exstensions
{
    public static class UpdateChannelExt
    {
        public static UpdateGroupPrerequisite.AccountNameHashcodePrerequisite Generate(double percentFrom, double percentTo)
        {
            // For example, 0.25 * 2147483647 = 536870911.75, which is truncated to 536870911.
            int MinValue = (int)(percentFrom * int.MaxValue);
            int MaxValue = (int)( percentTo * int.MaxValue);

            return new UpdateGroupPrerequisite.AccountNameHashcodePrerequisite()
            {
                MinHashcode = MinValue,
                MaxHashcode = MaxValue
            };
        }
    }
}
