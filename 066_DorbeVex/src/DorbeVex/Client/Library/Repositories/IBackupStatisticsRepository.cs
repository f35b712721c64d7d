/*
 * Keeps an uploaded figure per username and date, with separate insert and update calls and a
 * lookup.
 */
namespace DorbeVex.Client.Library.Repositories
{
    using System;

    public interface IBackupStatisticsRepository
    {
        void UpdateData( string username, DateTime date, long uploaded );
        void InsertData( string username, DateTime date, long uploaded );
        long GetUploads( string username, DateTime date );
    }
}
