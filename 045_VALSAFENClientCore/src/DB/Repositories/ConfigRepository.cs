namespace VALSAFEN.Client.Core.DB.Repositories
{
    /// <summary>
    /// Derived repositories share the Config database through Db.
    /// </summary>
    public abstract class ConfigRepository
    {
        // Backing field for the Config database connection
        protected readonly IDatabase Db;
        protected ConfigRepository()
        {
            // Initialize the database instance from DB.Config()
            Db = DB.Config();
        }
    }
}
