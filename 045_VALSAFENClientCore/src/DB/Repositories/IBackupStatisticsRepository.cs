/*
 * Keeps per-user, per-date upload totals as long values. Insert and update are separate calls, so
 * the caller chooses which one applies.
 */
using System;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public interface IBackupStatisticsRepository
    {
        void UpdateData(string username, DateTime date, long uploaded);

        void InsertData(string username, DateTime date, long uploaded);

        long GetUploads(string username, DateTime date);
    }
}
