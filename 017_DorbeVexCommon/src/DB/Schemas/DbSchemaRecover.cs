/*
 * Supplies the RecoverFiles create table statement as the schema SQL that DbSchema.Generate runs
 * first.
 */
namespace DorbeVex.Common.DB.Schemas
{
    public class DbSchemaRecover : DbSchema
    {
        protected override string Sql
        {
            get { return CreateTable; }
        }

        /// <summary>
        /// The text has no begin or commit, so unlike the statistics schema it is not wrapped in
        /// its own transaction.
        /// </summary>
        public const string CreateTable =
            @"
create table RecoverFiles (
   cloudID varchar(32) not null, 
   relativePath varchar(1024) not null, 
   backupID varchar(32), 
   fileDate double precision not null,
   metaDate double precision, 
   fileSize integer(8) not null,
   metaSize integer(8),
   isDir tinyint not null,
   sha1 varchar(40),
   fileAttributes integer not null,
   selected integer not null,
   creationState integer not null
);";
    }
}
