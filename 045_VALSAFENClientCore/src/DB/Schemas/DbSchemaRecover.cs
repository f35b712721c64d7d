/*
 * Schema of the recover database, holding backup dates, a folder tree linked through
 * folderParentId, files belonging to folders, a single set of maximum values and a temporary list
 * of deleted file keys.
 */
#pragma warning disable CS1591

namespace VALSAFEN.Client.Core.DB.Schemas
{
    public class DbSchemaRecover : DbSchema
    {
        /// <summary>
        /// Files rows are removed along with their folder through ON DELETE CASCADE, and folder
        /// lookups by system name and path, by id and by parent are indexed.
        /// </summary>
        protected override string Sql => @"

CREATE TABLE IF NOT EXISTS BackupDates (
    backupDate  DATE NOT NULL
);

CREATE TABLE IF NOT EXISTS Folders (
    sysName NVARCHAR COLLATE NOCASE NOT NULL,
    folderId INTEGER PRIMARY KEY NOT NULL,
    folderParentId INTEGER NOT NULL,
    folderPath  NVARCHAR COLLATE NOCASE NOT NULL
);

CREATE TABLE IF NOT EXISTS Files (
    folderId    INTEGER NOT NULL REFERENCES Folders(folderId) ON DELETE CASCADE,
    vlistpk     VARCHAR NOT NULL,
    deltapk     VARCHAR NOT NULL DEFAULT -1,
    fileDate    TIMESTAMP NOT NULL,
    fileSize    INTEGER NOT NULL DEFAULT 0,
    fileName    NVARCHAR COLLATE NOCASE NOT NULL
);

CREATE TABLE IF NOT EXISTS RecoverMax (
    deleteMax   INTEGER  NULL,
    vlistpkMax  INTEGER NULL,
    deltapkMax  INTEGER NULL
);

CREATE TABLE IF NOT EXISTS DeletedFilesTemp (
    vlistpk     VARCHAR NOT NULL
);

CREATE INDEX IF NOT EXISTS idx_Folders_sysName_folderPath ON Folders(sysName, folderPath);
CREATE INDEX IF NOT EXISTS idx_Folders_folderId ON Folders(folderId);
CREATE INDEX IF NOT EXISTS idx_Folders_folderParentId ON Folders(folderParentId);
CREATE INDEX IF NOT EXISTS idx_Files_folderId ON Files(folderId);
CREATE INDEX IF NOT EXISTS idx_Files_vlistpk ON Files (vlistpk);";
    }
}
