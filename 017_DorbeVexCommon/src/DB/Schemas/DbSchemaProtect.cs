using System;

namespace DorbeVex.Common.DB.Schemas
{

    /// <summary>
    /// Representation of schema for all sets of the Protection DB.
    /// Each machine will have a Protection database specific to the machine and immutable.
    /// </summary>
    /// <example>
    /// "PROTECTED_USER.db" -- contains list of files for only that specific user.
    /// "PROTECTED_SYSTEM.db" -- currently does not exist and is not planned, but would contain
    ///                          files that are system wide.
    /// "PROTECTED_OUTLOOK.db" -- contains outlook files for each specific user.
    /// </example>
    /// <seealso cref="DorbeVex.Common.DB.Schemas.DbSchemaProtect"/>
    public partial class DbSchemaProtect : DbSchema
    {
        protected override string Sql
        {
            get { return NewProtectedFilesTableSql(ProtectTableName) + Index + "\ncommit;"; }
        }

        /// <summary>
        /// Builds the SQL that creates a protected files table with the given name.
        /// </summary>
        public static string NewProtectedFilesTableSql(string tableName)
        {
            // The name is put into the SQL as text, so it must be a valid identifier.
            // "ProtectedFiles" gives "create table ProtectedFiles (...)".
            if (string.IsNullOrEmpty(tableName)) { throw new ArgumentNullException("tableName"); }
            // rowid declared as integer primary key takes the place of SQLite's built-in row id.
            // An insert that leaves it out gets the next id.
            return string.Format(@"begin transaction;
create table {0} (
    rowid integer primary key not null,
    file_path varchar(1024) not null,
    file_date double not null,
    file_size integer(8) not null,
    file_type char(1),
    file_attr integer not null,
    meta_size integer(8),
    meta_date double,
    select_date double not null,
    sha1 varchar(40),
    schedule_date double,
    upload_id integer,
    cloud_id char(32),
    deleted_date double,
    content_changed integer not null,
    meta_changed integer not null,
    version integer not null
);
", tableName);
        }


        /// <summary>
        /// Representation of common index for each set of the Protection DB. 
        /// </summary>
        public const string Index = @"Create Index ProtectedFilesIndex_temp on ProtectedFiles (file_path);";
    }
}
