/*
 * Contract for filling in the actual last backup dates of server databases, taking a sequence and
 * returning the resulting sequence.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange
{
    public interface IDatabaseHelper
    {
        IEnumerable<ServerDatabase> SetActualBackupDates(IEnumerable<ServerDatabase> exchangeDatabases);
    }
}
