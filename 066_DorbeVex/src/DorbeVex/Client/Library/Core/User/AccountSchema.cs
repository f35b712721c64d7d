namespace DorbeVex.Client.Library.Core.User
{
    /// <summary>
    /// Columns used for account data.
    /// </summary>
    public static class AccountSchema
    {
        /// <summary>
        /// Client's user account in a configuration file.
        /// </summary>
        public const string table = "tbl_config";

        /// <summary>
        /// Unique identifier (all attributes are included in an account entry).
        /// </summary>
        public const string id = "id_account";

        /// <summary>
        /// User registered credentials.
        /// </summary>
        public const string userName = "tUserName";

        /// <summary>
        /// User registered credentials.
        /// </summary>
        public const string password = "tPassword";

        /// <summary>
        /// Account space.
        /// </summary>
        public const string accountSpace = "tAccSpace";

        /// <summary>
        /// Recovery path.
        /// </summary>
        public const string recoveryPath = "D_path";

        /// <summary>
        /// Report settings data.
        /// </summary>
        public const string sendEmailReports = "bEmailReportsToBeSent";

        /// <summary>
        /// Report settings data.
        /// </summary>
        public const string sendEmailReportsTo = "tEmailAddressToSendReportsTo";

        /// <summary>
        /// Local caching level constant.
        /// </summary>
        public const string cachingLevel = "numCachingLevel";

        /// <summary>
        /// App wizard flag.
        /// </summary>
        public const string isFirstAppLaunch = "bFirstLaunchBackupWizard";

        /// <summary>
        /// Time of the last backup.
        /// </summary>
        public const string lastBackupTime = "lastBackupTime";
    }
}
