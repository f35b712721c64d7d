namespace DorbeVex.Common.DB.Schemas
{
    public class DbSchemaConfig : DbSchema
    {
        protected override string Sql
        {
            get { return Create; }
        }

        /// <summary>
        /// Both tables are created between BEGIN and COMMIT so they are committed together. Only
        /// one silent_install row can exist per user_login.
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

COMMIT TRANSACTION;";

        public DbSchemaConfig() { }

    }
}
