// The pieces of the recovery database layer that RecoveryDirectory names (the namespace
// DorbeVex.Client.Library.Core.RecoveryDb), written from their uses there.
using System;

namespace DorbeVex.Client.Library.Core.RecoveryDb
{
    /// <summary>
    /// Separators and path conditions of the Folders table's folderPath column.
    /// </summary>
    public static class Delimiter
    {
        /// <summary>
        /// The separator between folder names in folderPath.
        /// </summary>
        public const string GridPath = "\\";

        /// <summary>
        /// The folders below a path: folderPath starts with the parameter (LIKE ignores case).
        /// </summary>
        public const string CaseInsensitiveEquals = " AND fld.folderPath LIKE ? || '%'";
    }

    public static class LogMessages
    {
        public const string Library_RecoveryDirectory_LoadFiles_NameCollisionException = "Name collision while loading the files of folder {0}.";
    }

    /// <summary>
    /// Marks a string parameter that must not be empty.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class NotEmptyAttribute : Attribute
    {
    }
}
