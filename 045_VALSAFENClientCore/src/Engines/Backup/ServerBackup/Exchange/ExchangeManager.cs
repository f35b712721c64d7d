using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange
{
    /// <summary>
    /// The Exchange server as its VSS writer and its management shell show it: the writer lists
    /// the databases and their files (on Exchange the files hang on the replica components, not on
    /// the database components), the shell adds circular logging, recovery databases, failed
    /// copies and the server's own backup dates.
    /// </summary>
    public class ExchangeManager : ServerManager
    {
        private readonly IExchangeDatabaseHelper _databaseHelper;

        public ExchangeManager(IVssBackup vss, ExchangeRepository repository, IExchangeDatabaseHelper databaseHelper = null)
            : base(vss, repository)
        {
            _databaseHelper = databaseHelper ?? repository.DatabaseHelper;
        }

        protected override string ServerComponentName => "Exchange";

        protected override bool FilesAreStoredInDatabaseComponent => false;

        public override string WriterName => Vss.VssWriterName ?? "Microsoft Exchange Writer";

        protected override bool IgnoreDatabase(string databaseName) => false;

        protected override PSExchangeObj[] GetExchangePowerShellDetails()
        {
            return _databaseHelper.GetMsExchangeDatabasesPS().ToArray();
        }

        protected override bool SetPowerShellInfoDetails(PSExchangeObj[] psExchangeInfo, ServerDatabase db)
        {
            return _databaseHelper.SetPowerShellDetails(psExchangeInfo, db);
        }

        public override IEnumerable<ServerDatabase> SetActualBackupDates(IEnumerable<ServerDatabase> databases)
        {
            return _databaseHelper.SetActualBackupDates(databases);
        }

        public override IList<ServerDatabase> GetKnownDatabases()
        {
            return Repository.GetKnownDatabases().ToList();
        }

        public override bool IsDatabaseFailed(string dbName)
        {
            return _databaseHelper.IsDatabaseInFailedAndSuspendedState(dbName);
        }
    }
}
