using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    /// <summary>
    /// Defines some important encapsulations to save and load relevant data from a server database.
    /// </summary>
    public abstract class ServerRepository : ConfigRepository
    {
        /// <summary>
        /// Loads a database tracking information by id.
        /// </summary>
        /// <param name="databaseId">The Id of the database.</param>
        /// <param name="databaseName"></param>
        /// <param name="instanceName"></param>
        /// <param name="isNamed"></param>
        /// <returns>A SQL server database.</returns>
        public abstract ServerDatabase LoadOrCreateServerDatabase(string databaseId, string databaseName,
            string instanceName, bool isNamed);

        /// <summary>
        /// Gets a list of all the selected databases from the selected instance, not the supplementary "Doc" ones.
        /// </summary>
        /// <param name="instanceName">The instance name where we want to grab our databasee from.</param>
        /// <param name="isNamed"></param>
        /// <returns>A list of all database tracking data for the selected databases.</returns>
        public abstract IEnumerable<ServerDatabase> LoadSelectedServerDatabases(string instanceName, bool isNamed);

        /// <summary>
        /// Persists the database tracking information if changed (using the ID as tracking).
        /// </summary>
        /// <param name="database">The SQL server database.</param>
        public abstract void SaveServerDatabaseState(ServerDatabase database);

        /// <summary>
        /// Stores the date of the last full backup.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="date"></param>
        public abstract void SaveLastFullBackupDate(ServerDatabase database, DateTime date);
        
        /// <summary>
        /// Persists the last diferential registered to ZeroBackup.
        /// Also updates the status value from the database.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="date"></param>
        public abstract void SaveLastIncrementalBackupDate(ServerDatabase database, DateTime date);

        /// <summary>
        /// Save the first time the registered backup.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="pendingBackupFolder"></param>
        public abstract void SavePendingBackupFolder(ServerDatabase database, string pendingBackupFolder);
        
        /// <summary>
        /// Saves the last backup folder when the database is backup using full recover model.
        /// </summary>
        public abstract void SaveLastFullBackupFolder(ServerDatabase database, string lastFullBackupFolder);

        /// <summary>
        /// Load the path to the pending backup folder.
        /// </summary>
        /// <param name="database"></param>
        public abstract string LoadPendingBackupFolder(ServerDatabase database);

        /// <summary>
        /// Loads the last backup folder registered of a database.
        /// </summary>
        /// <param name="database">The database to load the last backup folder.</param>
        /// <returns>Path to the last backup folder if any, otherwise null.</returns>
        public abstract string LoadLastFullBackupFolder(ServerDatabase database);

        /// <summary>
        /// Filename accessors for the latest differential and full backup of a database.
        /// </summary>
        public abstract string GetlatestDiffBackupFilename(ServerDatabase database);
        public abstract string GetlatestFullBackupFilename(ServerDatabase database);
        public abstract void SetlatestDiffBackupFilename(ServerDatabase database, string destinationPath);
        public abstract void SetlatestFullBackupFilename(ServerDatabase database, string destinationPath);

        /// <summary>
        /// Gets all databases registered to dorbevex module.
        /// </summary>
        /// <returns>Returns a list of registered databases</returns>
        public abstract IEnumerable<ServerDatabase> GetKnownDatabases();

        /// <summary>
        /// Deletes all know databases from the database.
        /// </summary>
        public abstract void DeleteKnownDatabases();

        /// <summary>
        /// Updates unknown instance type based on selected instance type. 
        /// FromVPN supports just one type of instance connection: namedInstance OR primaryInstance.
        /// This method will go through all instances and modify them to have a connection name based on establish connection type.
        /// </summary>
        /// <param name="serverName">The name of the server, used to update primary instance connections</param>
        /// <param name="dbName">The database to be updated.</param>
        /// <param name="isNamed">Named instance or primary</param>
        public abstract void UpdateUnknownInstanceType(string serverName, string dbName, bool isNamed);

        /// <summary>
        /// Checks whether is there any records with unknown instance type.
        /// This method will go through all instances and return "true" if there is any.
        /// </summary>
        public abstract bool HasUnknownInstanceState();
    }
}
