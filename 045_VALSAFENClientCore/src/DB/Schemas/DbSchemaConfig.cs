/*
 * Defines the local configuration database with one SQL script that creates the device, silent
 * install, configuration, backup set, cache, backup date, network connection, OS user, SQL Server
 * and Exchange protection, and scan tables. An upgrade routine adds columns that an older file may
 * lack. The script reaches the DbSchema base through the overridden Sql property. Upgrade first
 * runs the base upgrade and then checks three tables in turn. Each check probes one marker column
 * and, if that column is missing, adds it together with the rest of its group in a single
 * ExecuteNonQuery call.
 */
namespace VALSAFEN.Client.Core.DB.Schemas
{
    /// <summary>
    /// Holds no fields of its own. Its only inputs are the constant script below and the IDatabase
    /// passed to Upgrade, so instances are interchangeable.
    /// </summary>
    public class DbSchemaConfig : DbSchema
    {
        /// <summary>
        /// Gives the base class this schema's creation script. The value is the constant Create, so
        /// every read returns the same text. That text already contains every column Upgrade adds,
        /// so a freshly created file and a fully upgraded one have the same set of columns.
        /// </summary>
        protected override string Sql
        {
            // Only device, silent_install and tbl_config declare primary keys in this script. The
            // other tables, such as backupset, tbl_cache, tbl_networkConnection and the scan_*
            // tables, accept duplicate rows for the same user. tbl_config's key uses COLLATE
            // NOCASE, so inserting "Admin" after "admin" is a key conflict. The username columns
            // elsewhere also compare case-insensitively, so a lookup for "ADMIN" matches rows
            // stored as "admin".
            get { return Create; }
        }

        /// <summary>
        /// All tables are created between BEGIN and COMMIT so they are committed together. Only
        /// one silent_install row can exist per user_login. The tbl_*, backupset and scan_* tables
        /// hold what the repositories of VALSAFEN.Client.Core.DB.Repositories read and write.
        /// </summary>
        private const string Create = @"BEGIN TRANSACTION;
CREATE TABLE device (
    device_uid       TEXT NOT NULL,
    device_user_id   INTEGER,
    device_name      TEXT NOT NULL,
    device_os_type   INTEGER,
    device_data_type INTEGER,
    is_managed       INTEGER NOT NULL,
    user_uid         TEXT,
    user_login       TEXT,
    user_storage_gb  INTEGER,
    user_status      INTEGER,
    user_company_id  TEXT,
    PRIMARY KEY (device_uid)
);

CREATE TABLE silent_install (
    user_login       TEXT NOT NULL,
    user_password    TEXT NOT NULL,
    user_server      TEXT NOT NULL,
    user_port        INTEGER,
    create_time      INTEGER NOT NULL,
    abort_install    INTEGER NOT NULL,
    PRIMARY KEY (user_login)
);
Create Index silent_install_1 on silent_install (user_login);

CREATE TABLE tbl_config (
    tUserName                     NVARCHAR(100) COLLATE NOCASE NOT NULL PRIMARY KEY,
    tPassword                     TEXT NULL,
    tAccSpace                     BIG INT NULL DEFAULT 0,
    bEmailReportsToBeSent         BOOLEAN NULL DEFAULT 0,
    tEmailAddressToSendReportsTo  TEXT NULL,
    numCachingLevel               INTEGER NULL DEFAULT 0,
    bFirstLaunchBackupWizard      BOOLEAN NULL DEFAULT 0,
    lastBackupTime                TIMESTAMP NULL,
    exchangeUser                  TEXT NULL,
    exchangePassword              TEXT NULL,
    privateKey                    TEXT NULL,
    intlCacheFloorThresholdInMB   INTEGER NULL DEFAULT 0,
    intlCacheCeilingThresholdInMB INTEGER NULL DEFAULT 0,
    isLocalBackupOn               BOOLEAN NULL DEFAULT 0,
    localBackupDestinationFolder  TEXT NULL,
    SID                           TEXT NULL,
    lastCleanUp                   TIMESTAMP NULL,
    cleanupFilesPointer           BLOB NULL,
    cleanupDeltasPointer          BLOB NULL,
    cleanupSharedFilesPointer     BLOB NULL
);

CREATE TABLE backupset (
    username                      NVARCHAR(100) COLLATE NOCASE NOT NULL,
    entryPath                     NVARCHAR(800) COLLATE NOCASE NOT NULL,
    entrySize                     BIG INT NULL DEFAULT 0,
    backupOptions                 INTEGER NOT NULL DEFAULT 0,
    isExcluded                    BOOLEAN NOT NULL DEFAULT 0
);
Create Index backupset_1 on backupset (username);

CREATE TABLE tbl_cache (
    tUSername                     NVARCHAR(100) COLLATE NOCASE NOT NULL,
    tOrgfpath                     TEXT NULL,
    tCachefpath                   TEXT NOT NULL,
    numBaselinePkOnServer         INTEGER NULL,
    sha256hash                    TEXT NULL
);

CREATE TABLE tbl_lastBackupDates (
    username                      NVARCHAR(100) COLLATE NOCASE NOT NULL,
    lastBackup                    TIMESTAMP NULL,
    backupType                    INTEGER NOT NULL
);

CREATE TABLE tbl_networkConnection (
    tUsername                     NVARCHAR(100) COLLATE NOCASE NOT NULL,
    netaddress                    TEXT NOT NULL,
    login                         TEXT NULL,
    pwd                           TEXT NULL,
    networkConnectionType         INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE tbl_osuser (
    SID                           TEXT NULL,
    personalFolders               TEXT NULL
);

CREATE TABLE tbl_protectMsSqlDb (
    tUsername                     NVARCHAR(100) COLLATE NOCASE NOT NULL,
    dbInstance                    TEXT NOT NULL,
    dbInstanceNamed               BOOLEAN NOT NULL DEFAULT 0,
    dbName                        TEXT NOT NULL,
    selectedForBackup             BOOLEAN NOT NULL DEFAULT 0,
    retentionPolicyDays           INTEGER NULL DEFAULT 0,
    retentionPolicyEnabled        BOOLEAN NULL DEFAULT 0,
    fullBackupEvery               INTEGER NULL DEFAULT 0,
    incBackupEvery                INTEGER NULL DEFAULT 0,
    userName                      TEXT NULL,
    password                      TEXT NULL,
    windowsAuthorizationUsed      BOOLEAN NULL DEFAULT 0,
    tmpBackupFolderPath           TEXT NULL,
    keepLatestBackupLocal         BOOLEAN NULL DEFAULT 0,
    lastFullBackup                TIMESTAMP NULL,
    lastIncrementalBackup         TIMESTAMP NULL,
    pendingBackupFolder           TEXT NULL,
    lastFullBackupFolderName      TEXT NULL,
    latestDiffBackupFilename      TEXT NULL,
    latestFullBackupFilename      TEXT NULL
);

CREATE TABLE tbl_protectExchangeDb (
    tUsername                     NVARCHAR(100) COLLATE NOCASE NOT NULL,
    dbName                        TEXT NULL,
    dbInstance                    TEXT NULL,
    dbInstanceNamed               BOOLEAN NULL DEFAULT 0,
    selectedForBackup             BOOLEAN NOT NULL DEFAULT 0,
    retentionPolicyDays           INTEGER NULL DEFAULT 0,
    retentionPolicyEnabled        BOOLEAN NULL DEFAULT 0,
    fullBackupEvery               INTEGER NULL DEFAULT 0,
    incBackupEvery                INTEGER NULL DEFAULT 0,
    tmpBackupFolderPath           TEXT NULL,
    keepLatestBackupLocal         BOOLEAN NULL DEFAULT 0,
    lastFullBackup                TIMESTAMP NULL,
    lastIncrementalBackup         TIMESTAMP NULL,
    pendingBackupFolder           TEXT NULL,
    lastFullBackupFolderName      TEXT NULL,
    latestDiffBackupFilename      TEXT NULL,
    latestFullBackupFilename      TEXT NULL
);

CREATE TABLE scan_settings (
    username                      NVARCHAR(100) COLLATE NOCASE NOT NULL,
    scanAllVolumes                BOOLEAN NULL DEFAULT 0,
    foldersToScan                 TEXT NULL,
    excludeFileTypes              TEXT NULL,
    doNotScan                     BOOLEAN NULL DEFAULT 0,
    customFileTypes               TEXT NULL
);

CREATE TABLE scan_selectedFilters (
    username                      NVARCHAR(100) COLLATE NOCASE NOT NULL,
    name                          TEXT NOT NULL,
    minSizeValue                  BIG INT NULL,
    maxSizeValue                  BIG INT NULL,
    isEnabled                     BOOLEAN NULL DEFAULT 0,
    minSizeUnit                   TEXT NULL,
    maxSizeUnit                   TEXT NULL
);

CREATE TABLE scan_excludedItems (
    username                      NVARCHAR(100) COLLATE NOCASE NOT NULL,
    itemPath                      TEXT NOT NULL,
    isFolder                      BOOLEAN NULL DEFAULT 0
);

COMMIT TRANSACTION;";

        /// <summary>
        /// Needs no setup, because the schema is fully described by the constant script and the
        /// checks in Upgrade.
        /// </summary>
        public DbSchemaConfig() { }

        /// <summary>
        /// A config database made before the private-storage cleanup columns gets them.
        /// </summary>
        public override void Upgrade(IDatabase db)
        {
            // The base upgrade runs before the column checks below, so those checks see whatever
            // table state the base upgrade leaves behind.
            base.Upgrade(db);
            // Each block is gated on one marker column: lastCleanUp here, then tOrgfpath and
            // dbInstance below. A file built from Create already has all three, so nothing is
            // added. A file whose tbl_config lacks lastCleanUp gets all four cleanup columns, but
            // one that has lastCleanUp without cleanupFilesPointer gets none. SQLite's ADD COLUMN
            // accepts a NOT NULL column only with a non-null default, which is why
            // selectedForBackup carries DEFAULT 0. Added columns are appended at the end, so an
            // upgraded table may order its columns differently from a newly created one.
            if (!db.ColumnExists("tbl_config", "lastCleanUp"))
                db.ExecuteNonQuery(@"ALTER TABLE tbl_config ADD COLUMN lastCleanUp TIMESTAMP NULL;
ALTER TABLE tbl_config ADD COLUMN cleanupFilesPointer BLOB NULL;
ALTER TABLE tbl_config ADD COLUMN cleanupDeltasPointer BLOB NULL;
ALTER TABLE tbl_config ADD COLUMN cleanupSharedFilesPointer BLOB NULL;");
            // The backup cache (045 Caching.Cache) keeps each file's original path, baseline id and hash.
            if (!db.ColumnExists("tbl_cache", "tOrgfpath"))
                db.ExecuteNonQuery(@"ALTER TABLE tbl_cache ADD COLUMN tOrgfpath TEXT NULL;
ALTER TABLE tbl_cache ADD COLUMN numBaselinePkOnServer INTEGER NULL;
ALTER TABLE tbl_cache ADD COLUMN sha256hash TEXT NULL;");
            // The Exchange databases (ExchangeRepository) keep what the SQL Server ones keep.
            if (!db.ColumnExists("tbl_protectExchangeDb", "dbInstance"))
                db.ExecuteNonQuery(@"ALTER TABLE tbl_protectExchangeDb ADD COLUMN dbInstance TEXT NULL;
ALTER TABLE tbl_protectExchangeDb ADD COLUMN dbInstanceNamed BOOLEAN NULL DEFAULT 0;
ALTER TABLE tbl_protectExchangeDb ADD COLUMN selectedForBackup BOOLEAN NOT NULL DEFAULT 0;
ALTER TABLE tbl_protectExchangeDb ADD COLUMN retentionPolicyDays INTEGER NULL DEFAULT 0;
ALTER TABLE tbl_protectExchangeDb ADD COLUMN retentionPolicyEnabled BOOLEAN NULL DEFAULT 0;
ALTER TABLE tbl_protectExchangeDb ADD COLUMN fullBackupEvery INTEGER NULL DEFAULT 0;
ALTER TABLE tbl_protectExchangeDb ADD COLUMN incBackupEvery INTEGER NULL DEFAULT 0;
ALTER TABLE tbl_protectExchangeDb ADD COLUMN tmpBackupFolderPath TEXT NULL;
ALTER TABLE tbl_protectExchangeDb ADD COLUMN keepLatestBackupLocal BOOLEAN NULL DEFAULT 0;
ALTER TABLE tbl_protectExchangeDb ADD COLUMN lastFullBackup TIMESTAMP NULL;
ALTER TABLE tbl_protectExchangeDb ADD COLUMN lastIncrementalBackup TIMESTAMP NULL;
ALTER TABLE tbl_protectExchangeDb ADD COLUMN pendingBackupFolder TEXT NULL;
ALTER TABLE tbl_protectExchangeDb ADD COLUMN lastFullBackupFolderName TEXT NULL;
ALTER TABLE tbl_protectExchangeDb ADD COLUMN latestDiffBackupFilename TEXT NULL;
ALTER TABLE tbl_protectExchangeDb ADD COLUMN latestFullBackupFilename TEXT NULL;");
        }

    }
}
