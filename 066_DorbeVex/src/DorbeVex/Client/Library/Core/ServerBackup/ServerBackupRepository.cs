/*
 * Reads and writes the per-account Exchange backup row in tbl_Client_ActiveBackup_Exchange, which
 * holds the selected flag and the last full and incremental backup dates, keyed by database id.
 * ServerManager reads rows while building the database list and saves selections.
 * ServerBackupManager saves dates after a backup. Arguments bind by position to @p, @p1 and @p2.
 */
using System;
using System.Globalization;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Common.DB;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.Client.Library.Core.ServerBackup
{
	public class ServerBackupRepository
	{
		private readonly IDatabase database;

		public ServerBackupRepository()
		{
			database = DB.Config();
		}

		public void SaveExchangeDatabaseState( string databaseId, bool selectedForBackup, int accountId )
		{
			string query;
			bool updateSucceeded;

			query = @"update [tbl_Client_ActiveBackup_Exchange] set
				[bool_SelectedForBackup] = @p, [fk_int_AccountID] = @p1 
				where [nvc_DatabaseID] = @p2;";

			// The update matches by database id alone and also rewrites the account column, so the
			// row goes to the account that saved last.
			updateSucceeded = database.ExecuteNonQuery( query, selectedForBackup, accountId, databaseId ) > 0;

			// A row is inserted only when no row was updated and the database is selected.
			// Deselecting a database that has no row writes nothing.
			if ( !updateSucceeded && selectedForBackup )
			{
				query = @"insert into [tbl_Client_ActiveBackup_Exchange] 
				([fk_int_AccountID], [nvc_DatabaseID],[bool_SelectedForBackup])
				values(@p, @p1, @p2)";
				database.ExecuteNonQuery( query, accountId, databaseId, true );
			}
		}

		public void SaveLastFullBackupDate( string databaseId, int accountId, DateTime date )
		{
			// MinValue is the unset default of ExchangeDatabase's Actual dates, so a date that
			// Exchange never reported is refused here instead of stored.
			if ( date == DateTime.MinValue || date == DateTime.MaxValue )
			{
				throw new VALSAFENException( "date is out of acceptable range: " + date.ToString( CultureInfo.InvariantCulture ) );
			}

			const string query = @"update [tbl_Client_ActiveBackup_Exchange] set
				[date_LastFullBackup] = @p where 
				[fk_int_AccountID] = @p1 and [nvc_DatabaseID] = @p2;";

			// Update only: if no row matches this account and database, nothing is saved.
			database.ExecuteNonQuery( query, date, accountId, databaseId );
		}

		public void SaveLastIncrementalBackupDate( string databaseId, int accountId, DateTime date )
		{
			if ( date == DateTime.MinValue || date == DateTime.MaxValue )
			{
				throw new VALSAFENException( "date is out of acceptable range: " + date.ToString( CultureInfo.InvariantCulture ) );
			}

			const string query = @"update [tbl_Client_ActiveBackup_Exchange] set
				[date_LastIncrementalBackup] = @p where 
				[fk_int_AccountID] = @p1 and [nvc_DatabaseID] = @p2;";

			database.ExecuteNonQuery( query, date, accountId, databaseId );
		}

        internal DatabaseRow GetBackupSettings( Account account, string databaseId )
		{
			const string commandText = @"
			select 
			  [bool_SelectedForBackup] = ISNULL(b.bool_SelectedForBackup, 0)
  			, [date_LastFullBackup] = b.date_LastFullBackup
			, [date_LastIncrementalBackup] = b.date_LastIncrementalBackup
			from tbl_Client_ActiveBackup_Exchange as b
			 where b.fk_int_AccountID = @p and b.nvc_DatabaseID = @p1";
			return database.ExecuteQueryOne( commandText, account.Id, databaseId );
		}
	}
}
