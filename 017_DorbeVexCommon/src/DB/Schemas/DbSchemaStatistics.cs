/*
 * Supplies the statistics table statement to DbSchema.Generate through the Sql override.
 */
namespace DorbeVex.Common.DB.Schemas
{
    public class DbSchemaStatistics : DbSchema
    {
        protected override string Sql
        {
            get { return Create; }
        }

        /// <summary>
        /// BEGIN and COMMIT sit in the same string as the create, so ExecuteNonQuery receives one
        /// multi-statement command; date is the primary key, allowing one row per date value.
        /// </summary>
        private const string Create = @"BEGIN TRANSACTION;
CREATE TABLE statistics (
    date                    INTEGER PRIMARY KEY DESC,
    change_time             INTEGER NOT NULL,
    local_files_size        INTEGER NOT NULL,
    local_files_count       INTEGER NOT NULL,
    local_metadata_size     INTEGER NOT NULL,
    local_metadata_count    INTEGER NOT NULL,
    remote_files_size       INTEGER NOT NULL,
    remote_files_count      INTEGER NOT NULL,
    remote_metadata_size    INTEGER NOT NULL,
    remote_metadata_count   INTEGER NOT NULL,
    schedule_time           INTEGER NOT NULL
);
COMMIT TRANSACTION;";

        public DbSchemaStatistics() { }
    }
}
