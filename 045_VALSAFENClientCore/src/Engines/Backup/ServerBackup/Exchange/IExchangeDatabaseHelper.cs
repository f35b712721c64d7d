/*
 * Exchange-specific database helper: it lists mailbox databases through PowerShell, copies
 * matching PowerShell details onto a ServerDatabase, and checks whether a named database is failed
 * and suspended.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange
{
    public interface IExchangeDatabaseHelper : IDatabaseHelper
    {
        IEnumerable<PSExchangeObj> GetMsExchangeDatabasesPS();

        bool SetPowerShellDetails(PSExchangeObj[] powerShellDetails, ServerDatabase db);

        bool IsDatabaseInFailedAndSuspendedState(string dbName);
    }
}
