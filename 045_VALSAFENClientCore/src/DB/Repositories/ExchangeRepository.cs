using System;
using DorbeVex.Client.Library.Core.TaskScheduler;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    /// <summary>
    /// Stores the per-user Exchange databases known for backup in tbl_protectExchangeDb; every row
    /// is keyed by the user name passed to the constructor.
    /// </summary>
    public class ExchangeRepository : ConfigRepository
    {
        private readonly string _username;
        private readonly WindowsCredentials _credentials;

        public ExchangeRepository(string username, WindowsCredentials credentials)
        {
            Guard.AgainstNullOrEmpty(username, "username");
            _username = username;
            _credentials = credentials;
        }

        /// <summary>
        /// The last Exchange backup of the login as recorded in tbl_lastBackupDates, or null when none
        /// was recorded.
        /// </summary>
        public static DateTime? GetLastBackupDate(string login)
        {
            var date = new LastBackupDateRepository().GetLastBackupDate(login, DorbeVex.ObraLio.Contracts.BackupType.Exchange);
            return date == default(DateTime) ? (DateTime?)null : date;
        }

        public void DeleteKnownDatabases()
        {
            Db.ExecuteNonQuery("DELETE FROM tbl_protectExchangeDb WHERE tUsername = ?", _username);
        }
    }
}
