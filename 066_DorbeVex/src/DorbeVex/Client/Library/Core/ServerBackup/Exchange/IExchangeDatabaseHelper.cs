/*
 * Extends the database helper with Exchange queries: it lists databases as PSExchangeObj, copies
 * PowerShell details onto a ServerDatabase and reports success as a bool, and checks a database's
 * failed-and-suspended state by name.
 */
namespace DorbeVex.Client.Library.Core.ServerBackup.Exchange
{
    using DorbeVex.Client.Library.Core.ServerBackup.Core;
    using System.Collections.Generic;
    using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;

    public interface IExchangeDatabaseHelper : IDatabaseHelper
    {
        IEnumerable<PSExchangeObj> GetMsExchangeDatabasesPS();
        bool SetPowerShellDetails( PSExchangeObj[] powerShellDetails, ServerDatabase db );
        bool IsDatabaseInFailedAndSuspendedState( string dbName );
    }
}
