namespace DorbeVex.Client.Library.Core.ServerBackup.Exchange
{
    using DorbeVex.Client.Library.Core.ServerBackup.Core;
    using System.Collections.Generic;

    /// <summary>
    /// Fills each database with the time of its last real backup.
    /// </summary>
    public interface IDatabaseHelper
    {
        IEnumerable<ServerDatabase> SetActualBackupDates( IEnumerable<ServerDatabase> exchangeDatabases );
    }
}
