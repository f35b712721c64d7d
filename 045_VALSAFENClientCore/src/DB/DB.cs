using System.Threading.Tasks;
using VALSAFEN.Client.Core.Settings;

namespace VALSAFEN.Client.Core.DB
{
    /// <summary>
    /// The client's local SQLite databases under <see cref="ApplicationSettings.CommonApplicationDataFolder"/>:
    /// ValleLin.db (config), statistics.db, and protect_{login}.db / recover_{login}.db of the signed-in account
    /// (null-object databases while no one is signed in). Each call opens the file anew, creating or upgrading its schema.
    /// </summary>
    public static class DB
    {
        // Every caller opening the protect database passes this one lock object (see IDatabaseFactory.NewProtectDatabase).
        private static readonly object ProtectSyncObj = new object();

        public static IDatabase Config()
        {
            return NewFactory().NewConfigDatabase();
        }

        public static IDatabase Statistics()
        {
            return NewFactory().NewStatisticsDatabase();
        }

        public static IDatabase Recover()
        {
            return NewFactory().NewRecoverDatabase();
        }

        public static IProtectRepositoryDatabase ProtectSync()
        {
            var factory = NewFactory();
            // Run off the caller's synchronization context, so waiting here cannot block the factory's continuation.
            return Task.Run(() => factory.NewProtectDatabase(ProtectSyncObj)).Result;
        }

        public static IProtectRepositoryDatabase Protect()
        {
            return ProtectSync();
        }

        private static IDatabaseFactory NewFactory()
        {
            return new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, Global.Account?.Login);
        }
    }
}
