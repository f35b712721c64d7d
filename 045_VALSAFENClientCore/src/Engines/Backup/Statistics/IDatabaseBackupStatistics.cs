/*
 * Database backup statistics that add the failed database count and size, plus a count of
 * unavailable databases.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.Statistics
{
    public interface IDatabaseBackupStatistics : IBackupStatistics
    {
        long FailedDatabaseCount { get; }
        long FailedDatabaseSize { get; }

        int UnavailableDatabasesCount { get; }
    }
}
