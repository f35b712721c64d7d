namespace DorbeVex.Common.DB.Schemas
{
    /// <summary>
    /// The SchemaVersion table that DbSchema.Generate writes the schema version into: Sql creates it,
    /// Init empties it so that the version inserted after it is the only row.
    /// </summary>
    public static class SchemaVersionTable
    {
        public const string Sql = "create table if not exists SchemaVersion (version varchar(32) not null);";

        public const string Init = "delete from SchemaVersion;";
    }
}
