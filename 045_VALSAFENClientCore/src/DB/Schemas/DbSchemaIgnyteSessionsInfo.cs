/*
 * Builds the SQL that the base class's Generate runs to create a drive table keyed by image path,
 * with a unique index on session and device. A public static method builds the text so any table
 * name can be used.
 */
using System;
namespace VALSAFEN.Client.Core.DB.Schemas
{
    /// <summary>
    /// Describes the schema and initial version of the database, as well as how to upgrade it
    /// </summary>
    public class DbSchemaIgnyteSessionsInfo : DbSchema
    {
        #region Core

        /// <summary>
        /// Generate runs this before it recreates the version table.
        /// </summary>
        protected override string Sql => NewPhysicalDrivesTableSql("PhysicalDrives");

        public static string NewPhysicalDrivesTableSql(string tableName)
        {
            // An empty name would leave the statements without a table name.
            Guard.AgainstNullOrEmpty(tableName, nameof(tableName));

            // IF NOT EXISTS lets Generate rerun without touching existing rows. With NOCASE, the
            // index treats session and device pairs that differ only in case as duplicates.
            return "\r\nCREATE TABLE IF NOT EXISTS " + tableName + " (\r\n" +
                   "    systemName               NVARCHAR(100) COLLATE NOCASE NOT NULL, \r\n" +
                   "    backupStartedTime        TIMESTAMP NOT NULL,\r\n" +
                   "    backupFinishedTime       TIMESTAMP NULL,\r\n" +
                   "    sessionId                NVARCHAR(100) COLLATE NOCASE NOT NULL, \r\n" +
                   "    deviceName               NVARCHAR(100) COLLATE NOCASE NOT NULL, \r\n" +
                   "    size                     UNSIGNED BIG INT NULL DEFAULT 0, \r\n" +
                   "    isApplicationConsistent  INT NOT NULL DEFAULT 0, \r\n" +
                   "    imageRelativePath        NVARCHAR(1000) COLLATE NOCASE NOT NULL PRIMARY KEY);\r\n" +
                   "        \r\n" +
                   "CREATE UNIQUE INDEX IF NOT EXISTS idx_sessionId_deviceName ON " + tableName + "(    \r\n" +
                   "    sessionId, \r\n" +
                   "    deviceName);";
        }
        #endregion
    }
}
