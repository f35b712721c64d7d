namespace VALSAFEN.Client.Core.Settings.Const
{
    /// <summary>
    /// Names of the files the upgrade scripts work on.
    /// </summary>
    internal static class Filenames
    {
        /// <summary>JET config database in the application folder.</summary>
        public const string MdbDefault = "dbConfig.mdb";

        /// <summary>JET protect database in the application folder.</summary>
        public const string MdbProtect = "db_tbl_Protect.mdb";

        /// <summary>The installed client's configuration file in the application folder.</summary>
        public const string AppConfig = "ValleLin.exe.config";

        /// <summary>SQLite storage database in the common application data folder.</summary>
        public const string StorageDb = "Storage.db";
    }
}
