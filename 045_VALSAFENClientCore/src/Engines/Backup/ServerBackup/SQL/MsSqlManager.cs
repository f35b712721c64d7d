/*
 * Supplies the SQL Server specifics that the ServerManager base class asks for: which databases to
 * skip, how a component path maps to an instance name, the VSS writer name, and how database state
 * and backup dates are saved and read. Persistence goes through the MsSqlRepository handed to the
 * base constructor. Backup dates come from an IMsSqlDatabaseHelper, by default the shared
 * MsSqlDatabaseHelper.Instance. The Exchange PowerShell hooks return empty results.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.SqlServer.Management.Common;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;


namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.SQL
{
    public class MsSqlManager : ServerManager
    {
        /// <summary>
        /// Source of the server-side backup times; assigned once, in the constructor.
        /// </summary>
        private readonly IMsSqlDatabaseHelper _databaseHelper;

        /// <summary>
        /// Sets the last full and incremental backup dates reported by the server for each database
        /// </summary>
        /// <param name="databases">Databases to update</param>
        /// <returns>An empty list</returns>
        public override IEnumerable<ServerDatabase> SetActualBackupDates(IEnumerable<ServerDatabase> databases)
        {
            // Each database costs two queries, one limited to full backups and one over all backup
            // types. IncrementalBackupDateFromServer therefore holds the newest backup of any
            // kind, which may be a full one. A null sequence is ignored.
            if (databases != null)
            {
                foreach (var dbc in databases)
                {
                    dbc.FullBackupDateFromServer = _databaseHelper.GetLastBackupTime(dbc, true);
                    dbc.IncrementalBackupDateFromServer = _databaseHelper.GetLastBackupTime(dbc, false);
                }
            }
            return new List<ServerDatabase>();
        }

        public override IList<ServerDatabase> GetKnownDatabases()
        {
            return Repository.GetKnownDatabases().ToList();
        }

        public override void SaveForBackup(IEnumerable<ServerUnit> servers)
        {
            // Only the MsSqlDatabase children of each server are saved; other child kinds are
            // skipped.
            if (servers == null) return;
            foreach (var server in servers)
            {
                foreach (var db in server.Children().OfType<MsSqlDatabase>())
                {

                    if (Log.IsInfoEnabled)
                        Log.Info("Saving {0} database state. Name: [{1}], SelectedForBackup: [{2}]", ServerComponentName, db.Name, db.SelectedForBackup);
                    Repository.SaveServerDatabaseState(db);

                }
            }
        }



        protected override PSExchangeObj[] GetExchangePowerShellDetails()
        {
            return new PSExchangeObj[]{};
        }

        protected override bool SetPowerShellInfoDetails(PSExchangeObj[] psExchangeInfo, ServerDatabase db)
        {
            return false;
        }

        protected override string GetServerName(string componentPath, out bool isNamed)
        {
            string result = base.GetServerName(componentPath, out isNamed);
            // For an unnamed instance, a path equal to the local machine name maps to MSSQLSERVER,
            // the reverse of the mapping in MsSqlDatabaseHelper.GetServerConnection; any other
            // path is kept as the server name. Named results from the base class are returned
            // unchanged.
            if (!isNamed)
            {
                result = String.Equals(componentPath, Environment.MachineName, StringComparison.InvariantCultureIgnoreCase)
                             ? "MSSQLSERVER"
                             : componentPath;
            }
            return result;
        }

        protected override bool FilesAreStoredInDatabaseComponent
        {
            get
            {
                return true;
            }
        }

        protected override bool IgnoreDatabase(string databaseName)
        {
            // Compares case-insensitively with the invariant culture, so MSDB or Master are
            // skipped as well.
            return String.Compare(databaseName, "msdb", true, CultureInfo.InvariantCulture) == 0
                    || String.Compare(databaseName, "master", true, CultureInfo.InvariantCulture) == 0
                    || String.Compare(databaseName, "model", true, CultureInfo.InvariantCulture) == 0;
        }

        protected override string ServerComponentName
        {
            get
            {
                return "SQL";
            }
        }

        public override string WriterName
        {
            get
            {
                // Falls back to the fixed writer name when the VSS object reports none.
                return Vss.VssWriterName ?? "SQL Server VSS Writer";
            }
        }



        public MsSqlManager(IVssBackup vss, MsSqlRepository repository, IMsSqlDatabaseHelper databaseHelper = null)
            : base(vss, repository)
        {
            // A null helper selects the shared singleton; callers may pass another
            // IMsSqlDatabaseHelper implementation instead.
            _databaseHelper = databaseHelper == null ? MsSqlDatabaseHelper.Instance : databaseHelper;

        }
    }
}
