namespace DorbeVex.Common.DB.Schemas
{
    public partial class DbSchemaProtect
    {
        /// <summary>
        /// The table of protected files that Sql creates and Index indexes.
        /// </summary>
        public const string ProtectTableName = "ProtectedFiles";
    }
}
