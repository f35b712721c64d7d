/*
 * Adds a flag check to BackupOption values, callable as an extension method.
 */
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Domain
{

    public static class BackupOptionExtensions
    {
        public static bool Has(this BackupOption option, BackupOption value)
        {
            try
            {
                // Every bit of value must be set on option; a value of zero always matches.
                return (option & value) == value;
            }
            catch
            {
            }

            return false;
        }
    }

}
