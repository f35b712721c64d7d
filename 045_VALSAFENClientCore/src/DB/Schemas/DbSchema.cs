using System;

namespace VALSAFEN.Client.Core.DB.Schemas
{
    /// <summary>
    /// Describes the schema and initial version of the database, as well as how to upgrade it
    /// </summary>
    public abstract class DbSchema
    {
        #region Properties
        protected abstract string Sql { get; }
        #endregion

        #region Public

        public void Generate(IDatabase db, Version version)
        {
            Guard.AgainstNull(db, nameof(db));
            Guard.AgainstNull(version, nameof(version));

            db.ExecuteNonQuery(Sql);
            // Dropping first leaves exactly one version row after each Generate, even when it is
            // run again.
            db.ExecuteNonQuery("DROP TABLE IF EXISTS dbversion;");
            db.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS dbversion (updated TIMESTAMP DEFAULT CURRENT_TIMESTAMP NULL, version VARCHAR NOT NULL);");
            // The version is stored as text, e.g. Version(1,2) becomes "1.2"; the updated column
            // takes the current time.
            db.ExecuteNonQuery("INSERT INTO dbversion (version) VALUES (?)", version.ToString());
        }

        /// <summary>
        /// Upgrades an existing database to this schema
        /// </summary>
        public virtual void Upgrade(IDatabase db)
        {
            Guard.AgainstNull(db, nameof(db));
        }
        #endregion
    }
}
