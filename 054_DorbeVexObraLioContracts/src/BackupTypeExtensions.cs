/*
 * Helpers that test flag bits of a BackupType and reduce a combined value to the single kind it is
 * reported under.
 */
namespace DorbeVex.ObraLio.Contracts
{
    public static class BackupTypeExtensions
    {
        public static bool HasAll(this BackupType bType, BackupType combinedValue)
        {
            try
            {
                // HasAll needs every bit of the argument: (Online | Local).HasAll(Online |
                // Exchange) is false, while HasAny for the same pair is true.
                return (bType & combinedValue) == combinedValue;
            }
            catch
            {
                return false;
            }
        }

        public static bool HasAny(this BackupType bType, BackupType combinedValue)
        {
            try
            {
                return (bType & combinedValue) != 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Each matching test overwrites the previous result, so the last match wins. Exchange |
        /// MsSql gives MsSql, MsSql | BareMetal gives BareMetal, and a value with none of these
        /// bits, None included, gives Online.
        /// </summary>
        public static BackupType FinalBackupType(this BackupType backupType)
        {
            BackupType ret = BackupType.Online;

            if (backupType.HasAny(BackupType.Exchange | BackupType.Exchange_forced))
            {
                ret = BackupType.Exchange;
            }
            
            if (backupType.HasAll(BackupType.ImageStream))
            {
                ret = BackupType.ImageStream;
            }

            if (backupType.HasAll(BackupType.LiveProtect))
            {
                ret = BackupType.LiveProtect;
            }

            if (backupType.HasAny(BackupType.MsSql | BackupType.MsSql_forced))
            {
                ret = BackupType.MsSql;
            }

            if (backupType.HasAll(BackupType.BareMetal))
                ret = BackupType.BareMetal;

            return ret;
        }
    }
}
