using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.Properties;

namespace VALSAFEN.Client.Core.Localization
{
    /// <summary>
    /// The backup type's name shown in reports and statistics, from the BackupType_* resource texts;
    /// when several flags are set the more specific kind names it, and a plain backup is Online.
    /// </summary>
    public static class BackupTypeDescriptions
    {
        public static string Description(this BackupType type)
        {
            if (type.HasAll(BackupType.BareMetal))
                return Resources.BackupType_BareMetal;
            if (type.HasAny(BackupType.MsSql | BackupType.MsSql_forced))
                return Resources.BackupType_MSSQL;
            if (type.HasAll(BackupType.MidaBexBackup))
                return Resources.BackupType_MidaBex;
            if (type.HasAll(BackupType.LiveProtect))
                return Resources.BackupType_LiveProtect;
            if (type.HasAll(BackupType.ImageStream))
                return Resources.BackupType_Advanced_Folder;
            if (type.HasAny(BackupType.Exchange | BackupType.Exchange_forced))
                return Resources.BackupType_Exchange;
            if (type.HasAll(BackupType.Local))
                return Resources.BackupType_Local;
            if (type.HasAll(BackupType.Scheduled))
                return Resources.BackupType_Scheduled;
            return Resources.BackupType_Online;
        }
    }
}
