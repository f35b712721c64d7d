using System;
using DorbeVex.Client.Library.Core.Backup.Statistics;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Core.Backup.Statistics
{
    /// <summary>
    /// Statistics for database backup
    /// </summary>
    public interface IDatabaseBackupStatistics : IBackupStatistics, IDisposable
    {

        /// <summary>
        /// Failed databases count
        /// </summary>
        long FailedDatabaseCount { get; }

        /// <summary>
        /// Failed databases size
        /// </summary>
        long FailedDatabaseSize { get; }

        /// <summary>
        /// Unavailable databases count
        /// </summary>
        int UnavailableDatabasesCount { get; }
    }
}
