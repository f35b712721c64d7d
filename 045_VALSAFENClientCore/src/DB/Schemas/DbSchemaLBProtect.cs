#pragma warning disable CS1591

namespace VALSAFEN.Client.Core.DB.Schemas
{
    /// <summary>
    /// The catalog kept beside a local backup (lbprotect.db): one row per archive written to the
    /// local backup folder, and the folder's config row.
    /// </summary>
    public class DbSchemaLBProtect : DbSchema
    {
        protected override string Sql => @"
CREATE TABLE IF NOT EXISTS LocalBackupFiles (
    archiveName                   NVARCHAR(300) COLLATE NOCASE NOT NULL PRIMARY KEY,
    filePath                      NVARCHAR(800) COLLATE NOCASE NOT NULL,
    backupDate                    TIMESTAMP NOT NULL,
    modifiedDate                  TIMESTAMP NULL,
    isBaseline                    BOOLEAN NOT NULL DEFAULT 0,
    fileSha256hash                VARCHAR(64) COLLATE NOCASE NULL);

CREATE INDEX IF NOT EXISTS localBackupFiles_filePath ON LocalBackupFiles(filePath);
CREATE INDEX IF NOT EXISTS localBackupFiles_fileSha256hash ON LocalBackupFiles(fileSha256hash);

CREATE TABLE IF NOT EXISTS Config (
    lastBackupDate                TIMESTAMP NULL);";
    }
}
