namespace VALSAFEN.Client.Core.DB
{
    /// <summary>
    /// Table, column and extension names of the storage database that the upgrade scripts use.
    /// </summary>
    internal static class DatabaseConsts
    {
        public const string ID = "Id";
        public const string PendingDatabaseModifications = "PendingDatabaseModifications";
        public const string TableToModify = "TableToModify";
        public const string Modification = "Modification";
        public const string JsonFiles = "JsonFiles";
        public const string JsonFilePath = "JsonFilePath";
        public const string FileSize = "FileSize";
        public const string ContentHash = "ContentHash";
        public const string JsonConfigExtWithDot = ".json";
    }

    /// <summary>
    /// What a PendingDatabaseModifications row asks for; stored by name.
    /// </summary>
    internal enum PendingModifications
    {
        Delete
    }
}
