/*
 * Disposable remote PowerShell session for Exchange that lists mailbox databases as PSObject items
 * and checks a database's failed-and-suspended state.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;


namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange
{
    public interface IExchangeRemotePowerShell : IDisposable
    {
        IEnumerable<PSObject> GetMailboxDatabases();
        bool IsDatabaseInFailedAndSuspendedState(string dbName);
    }
}
