/*
 * Chooses a localized description for a backup option by checking its flags with Has in a fixed
 * order and returning the resource text for the first flag found.
 */
namespace DorbeVex.Client.Library.Core
{
    using VALSAFEN.Client.Core.Domain;
    using DorbeVex.Common;

    public static class BackupOptionDescription
    {
        public static string Get(BackupOption option)
        {
            // When several flags are set, the earliest test wins, so AdvancedBackup combined with
            // MicrosoftSQL returns the advanced folder description.
            if (option.Has(BackupOption.AdvancedBackup))
            {
                return Resources.BackupOptionHelper_Description_Advanced_Folder_Backup;
            }
            if (option.Has(BackupOption.MicrosoftExchange))
            {
                return Resources.BackupOptionHelper_Description_Microsoft_Exchange;
            }
            if (option.Has(BackupOption.MicrosoftSQL))
            {
                return Resources.BackupOptionHelper_Description_Microsoft_SQL;
            }
            if (option.Has(BackupOption.BareMetal))
            {
                return Resources.BackupOptionHelper_Description_BareMetal;
            }
            // Any option without the four tested flags falls through to the files and folders
            // text, so this method never throws for an unmatched value.
            return Resources.BackupOptionHelper_Description_Files_and_Folders;
        }
    }
}
