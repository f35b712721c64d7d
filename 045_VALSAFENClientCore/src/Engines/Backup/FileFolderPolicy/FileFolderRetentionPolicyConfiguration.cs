namespace VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy
{
    /// <summary>
    /// The file and folder retention choices as the backup wizard edits them: remove files left
    /// unchanged, or deleted from the computer, after so many days. Loaded from and saved to the
    /// account's user settings.
    /// </summary>
    public class FileFolderRetentionPolicyConfiguration
    {
        public bool RemoveUnchangedEnabled { get; set; }

        public int? RemoveUnchangedAfterDays { get; set; }

        public bool RemoveDeletedEnabled { get; set; }

        public int? RemoveDeletedAfterDays { get; set; }

        public static FileFolderRetentionPolicyConfiguration LoadConfiguration(IUserSettings settings)
        {
            return new FileFolderRetentionPolicyConfiguration
            {
                RemoveUnchangedEnabled = settings.FileFolderRemoveUnchangedEnabled,
                RemoveUnchangedAfterDays = settings.RemoveUnchangedFilesAfterDays,
                RemoveDeletedEnabled = settings.FileFolderRemoveDeletedEnabled,
                RemoveDeletedAfterDays = settings.RemoveDeletedFilesAfterDays
            };
        }

        public static void SaveConfiguration(FileFolderRetentionPolicyConfiguration configuration, IUserSettings settings)
        {
            settings.FileFolderRemoveUnchangedEnabled = configuration.RemoveUnchangedEnabled;
            settings.RemoveUnchangedFilesAfterDays = configuration.RemoveUnchangedAfterDays;
            settings.FileFolderRemoveDeletedEnabled = configuration.RemoveDeletedEnabled;
            settings.RemoveDeletedFilesAfterDays = configuration.RemoveDeletedAfterDays;
            settings.Save();
        }
    }
}
