/*
 * Schema of the upload statistics database, one uploaded-byte total per user and backup date, with
 * the unique index rejecting a second row for the same pair.
 */
#pragma warning disable CS1591

namespace VALSAFEN.Client.Core.DB.Schemas
{
    public class DbSchemaStatistics : DbSchema
    {
        protected override string Sql => @"
CREATE TABLE IF NOT EXISTS uploadStats (

	username                      NVARCHAR(100) COLLATE NOCASE NOT NULL,
	backupDate                    TIMESTAMP NOT NULL,
	uploadedBytes                 UNSIGNED BIG INT NULL DEFAULT 0
);

CREATE UNIQUE INDEX IF NOT EXISTS uploadStats_username_backupDate ON uploadStats(username, backupDate);";
    }
}
