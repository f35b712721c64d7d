/*
 * Tests whether every bit set in by is also set in @as for a BackupOption value.
 */
namespace VALSAFEN.Client.Core.Domain
{
    public static class BackupOptionExtensions
    {
        public static bool Has(this BackupOption @as, BackupOption by)
        {
            try
            {
                // A zero by always matches, because masking with zero yields zero.
                return (@as & by) == by;
            }
            catch
            {
                return false;
            }
        }
    }
}
