using System;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public class BackupStatisticsRepository : IBackupStatisticsRepository
    {
        // Use the Statistics database connection
        private readonly IDatabase db = DB.Statistics();

        /// <summary>
        /// Gets the number of uploaded bytes for a given user and backup date.
        /// </summary>
        public long GetUploads(string username, DateTime date)
        {
            // Only the calendar date is compared, so every time on the same day maps to one row.
            return db.ExecuteScalar<long>(
                "SELECT uploadedBytes FROM uploadStats WHERE username = ? and backupDate = ?",
                username, date.Date
            );
        }

        /// <summary>
        /// Updates the uploaded bytes for a given user and backup date.
        /// </summary>
        public void UpdateData(string username, DateTime date, long uploaded)
        {
            // Nothing changes when no row exists for the user and day; InsertData creates that
            // row.
            db.ExecuteQuery(
                "update uploadStats set uploadedBytes = ? where username = ? and backupDate = ?",
                uploaded, username, date.Date
            );
        }

        /// <summary>
        /// Inserts a new record for upload statistics.
        /// </summary>
        public void InsertData(string username, DateTime date, long uploaded)
        {
            // The time of day is dropped, so one row stands for the whole day.
            db.ExecuteQuery(
                "insert into uploadStats (username, backupDate, uploadedBytes) Values (?,?,?)",
                username, date.Date, uploaded
            );
        }
    }
}
