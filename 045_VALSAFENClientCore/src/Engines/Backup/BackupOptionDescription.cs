/*
 * Maps a BackupOption to its localized description text from Resources. The flags are tested in a
 * fixed order and the first match wins, so an option carrying several flags gets the description
 * of the earliest one tested.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Properties;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public static class BackupOptionDescription
    {
        public static string Get(BackupOption option)
        {
            // The order of these tests sets precedence: IsMSSql | IsBareMetal yields the SQL text,
            // because IsMSSql is tested before IsBareMetal.
            if (option.HasFlag(BackupOption.IsImagestream))
            {
                return Resources.BackupOptionHelper_Description_Advanced_Folder_Backup;
            }
            if (option.HasFlag(BackupOption.IsMSExchange))
            {
                return Resources.BackupOptionHelper_Description_Microsoft_Exchange;
            }
            if (option.HasFlag(BackupOption.IsMSSql))
            {
                return Resources.BackupOptionHelper_Description_Microsoft_SQL;
            }
            if (option.HasFlag(BackupOption.IsBareMetal))
            {
                return Resources.BackupOptionHelper_Description_BareMetal;
            }
            if (option.HasFlag(BackupOption.IsBackupPolicy))
            {
                return Resources.BackupOptionHelper_Description_BackupPolicy;
            }
            // An option with none of the five tested flags falls back to the files-and-folders
            // text.
            return Resources.BackupOptionHelper_Description_Files_and_Folders;
        }
    }
}
