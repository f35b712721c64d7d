/*
 * Takes a sequence of ServerDatabase and returns a sequence with the actual backup dates set.
 */
namespace DorbeVex.Client.Library.Core.ServerBackup.Exchange
{
    using DorbeVex.Client.Library.Core.ServerBackup.Core;
    using System.Collections.Generic;
    using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;

    public interface IDatabaseHelper
    {
        IEnumerable<ServerDatabase> SetActualBackupDates( IEnumerable<ServerDatabase> exchangeDatabases );
    }
}
