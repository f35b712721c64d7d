/*
 * Disposable remote PowerShell contract that returns mailbox databases as PSObjects and checks a
 * database's failed-and-suspended state; dispose it after use.
 */
namespace DorbeVex.Client.Library.Core.ServerBackup.Exchange
{
    using System;
    using System.Management.Automation;
    using System.Collections.Generic;

    public interface IExchangeRemotePowerShell : IDisposable
    {
        IEnumerable<PSObject> GetMailboxDatabases();
        bool IsDatabaseInFailedAndSuspendedState( string dbName );
    }
}
