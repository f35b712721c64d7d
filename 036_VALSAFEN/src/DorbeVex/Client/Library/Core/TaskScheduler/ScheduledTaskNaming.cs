/*
 * Builds scheduled-task names from ApplicationCaption, a kind label, a login and an optional id,
 * and holds fixed strings for the backupset argument prefix, the ignore-policy argument and the
 * EvriTro process. ApplicationCaption has no default, so it should be set before names are built.
 * While it is null, concatenation treats it as empty, so a SQL name for login "bob" becomes " SQL
 * - bob". Names built here have to match names built earlier exactly, so changing a pattern
 * changes which existing tasks are found.
 */
namespace DorbeVex.Client.Library.Core.TaskScheduler
{
    public static class ScheduledTaskNaming
    {
        public const string BackupsetIdPrefix = "backupset=";
        public const string IgnorePolicyArg = "ignorePolicy";
        public const string LiveProtectExe = "EvriTro.exe";
        public const string LiveProtectProcess = "EvriTro";
        static string _applicationCaptionDefault;

        public static string ImageStreamPrefix => ApplicationCaption + " ImageStream - ";
        public static string BaremetalPrefix => ApplicationCaption + " BareMetal - ";
        public static string BackupPolicyPrefix => ApplicationCaption + " BackupPolicy - ";
        public static string ApplicationCaption
        {
            get => _applicationCaptionDefault;
            set => _applicationCaptionDefault = value;
        }
        /// <summary>
        /// With caption "App", login "bob" and forceFullBackup true, GetExchangeTaskName gives "App
        /// Exchange - bob - ForceFullBackup"; with false it gives "App Exchange - bob".
        /// </summary>
        static string GetExchangeTaskNamePattern(bool forceFullBackup)
        {
            var pattern = ApplicationCaption + " Exchange - {0}";
            if (forceFullBackup) pattern += " - " + "ForceFullBackup";
            return pattern;
        }
        static string GetMsSqlTaskNamePattern(bool forceFullBackup)
        {
            var pattern = ApplicationCaption + " SQL - {0}";
            if (forceFullBackup) pattern += " - " + "ForceFullBackup";
            return pattern;
        }
        /// <summary>
        /// This pattern has the same " BareMetal - " text as BaremetalPrefix, so every name built
        /// here starts with that prefix.
        /// </summary>
        static string GetBaremetalTaskNamePattern(bool forceFullBackup)
        {
            var pattern = ApplicationCaption + " BareMetal - {0}";
            if (forceFullBackup) pattern += " - " + "ForceFullBackup";
            return pattern;
        }
        public static string GetExchangeTaskName(string login, bool forceFullBackup)
        {
            return string.Format(GetExchangeTaskNamePattern(forceFullBackup), login);
        }
        public static string GetMsSqlTaskName(string login, bool forceFullBackup)
        {
            return string.Format(GetMsSqlTaskNamePattern(forceFullBackup), login);
        }
        public static string GetBaremetalTaskName(string login, bool forceFullBackup)
        {
            return string.Format(GetBaremetalTaskNamePattern(forceFullBackup), login);
        }
        
        /// <summary>
        /// With caption "App" and login "bob", a null or empty folderId gives "App ImageStream -
        /// bob", and folderId "f1" gives "App ImageStream - bob - f1".
        /// </summary>
        public static string GetImageStreamTaskName(string login, string folderId)
        {
            return ImageStreamPrefix + login + (string.IsNullOrEmpty(folderId) ? "" : " - " + folderId);
        }
        /// <summary>
        /// Unlike the image-stream name, the separator is always added, so an empty policyId still
        /// gives "App BackupPolicy - bob - ".
        /// </summary>
        public static string GetBackupPolicyTaskName(string login, string policyId)
        {
            return BackupPolicyPrefix + login + " - " + policyId;
        }
    }
}
