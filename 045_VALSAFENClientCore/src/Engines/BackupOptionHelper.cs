/*
 * Maps a BackupType flag set to one BackupOption by testing flag groups in a fixed order and
 * returning the first match, so earlier checks win when several flags are set; e.g. a value with
 * only LiveProtect and Online set maps to IsLiveProtect.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Engines
{
    public static class BackupOptionHelper
    {
        public static BackupOption From(BackupType backupType)
        {
            // Any Exchange version flag outranks every other group, including the SQL Server flags
            // checked next.
            if (backupType.HasAny(BackupType.MSExchange2010 | BackupType.MSExchange2013 | BackupType.MSExchange2016 | BackupType.MSExchange2019))
            {
                return BackupOption.IsMSExchange;
            }

            if (backupType.HasAny(BackupType.MSSql2008 | BackupType.MSSql2012 | BackupType.MSSql2014 | BackupType.MSSql2016 | BackupType.MSSql2017 | BackupType.MSSql2019))
            {
                return BackupOption.IsMSSql;
            }

            if (backupType.HasFlag(BackupType.LiveProtect))
            {
                return BackupOption.IsLiveProtect;
            }

            // The agent's requests name the online file backup Online.
            if (backupType.HasAny(BackupType.Online | BackupType.Default))
            {
                return BackupOption.IsOnlineBackup;
            }

            if (backupType.HasFlag(BackupType.Imagestream))
            {
                return BackupOption.IsImagestream;
            }

            if (backupType.HasFlag(BackupType.Policy))
            {
                return BackupOption.IsBackupPolicy;
            }

            if (backupType.HasFlag(BackupType.BareMetal))
            {
                return BackupOption.IsBareMetal;
            }
            // Reached only when no tested flag matched.
            return BackupOption.None;
        }        
    }
}
