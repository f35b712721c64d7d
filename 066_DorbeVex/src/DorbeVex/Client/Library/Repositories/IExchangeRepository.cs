/*
 * Persistence contract for Exchange backup state, keyed by database and account. It covers
 * database state, the last full and incremental backup dates, and a pending backup folder that can
 * be read back.
 */
using System;
using DorbeVex.Client.Library.Core.ServerBackup;

namespace DorbeVex.Client.Library.Repositories
{
	public interface IExchangeRepository
	{
		void SaveExchangeDatabaseState(ExchangeDatabase database, int accountId);

		void SaveLastFullBackupDate(string databaseId, int accountId, DateTime date);

		void SaveLastIncrementalBackupDate(string databaseId, int accountId, DateTime date);

		void SavePendingBackupFolder(string databaseId, int accountId, string pendingBackupFolder);

		string LoadPendingBackupFolder(string databaseId, int accountId);
	}
}
