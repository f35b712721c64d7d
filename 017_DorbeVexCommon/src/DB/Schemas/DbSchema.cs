/*
 * Base for schema builders: Generate runs the subclass's Sql, then the schema-version table
 * statements, then inserts the version string as a bound parameter.
 */
using System;
using VALSAFEN.Client.Core.DB;

namespace DorbeVex.Common.DB.Schemas
{
    public abstract class DbSchema
    {
        protected DbSchema(){}

        public void Generate(IDatabase db, Version version)
        {
            if(db == null) { throw new ArgumentNullException("db"); }

            db.ExecuteNonQuery(Sql);
            db.ExecuteNonQuery(SchemaVersionTable.Sql);
            db.ExecuteNonQuery(SchemaVersionTable.Init);
            db.ExecuteNonQuery("insert into SchemaVersion values (?)", version.ToString());
        }

        protected abstract string Sql { get; }
    }
}
