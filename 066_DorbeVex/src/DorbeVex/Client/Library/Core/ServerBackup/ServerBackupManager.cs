using VALSAFEN.Client.Core.Engines.Domain;
using System;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.ShadowCopy;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Common;
using SysPath = System.IO.Path;
using System.IO;
using VALSAFEN.Client.Core.AccountManagement.User;
using Alphaleonis.Win32.Vss;

namespace DorbeVex.Client.Library.Core.ServerBackup
{
	/// <summary>
	/// Runs one shadow-copy backup of a single database; Dispose finishes it and records the new
	/// backup date.
	/// </summary>
	public class ServerBackupManager : IDisposable
	{
		/// <summary>
		/// hh is a 12-hour clock, so tt is needed to tell morning from afternoon.
		/// </summary>
		protected const string DateTimeFormat = "yyyy-MM-dd_hhmmtt";
		protected IVssBackup vss;

		protected readonly Account account;
		protected readonly ExchangeDatabase database;
		protected readonly ServerBackupRepository backupRepository;
		private bool isFullBackup;

		protected bool backupSucceeded;
		protected DateTime backupInitialized;

		public ServerBackupManager(Account account, ExchangeDatabase database, bool isFullBackup)
		{
			Guard.AgainstNull(account, "account");
			Guard.AgainstNull(database, "database");

			this.account = account;
			this.database = database;
			SetIsFullBackup(isFullBackup);
			backupRepository = new ServerBackupRepository();
			vss = GetVssBackup();
		}

		public bool IsFullBackup
		{
			get
			{
				return isFullBackup;
			}
		}

		private void SetIsFullBackup( bool value )
		{
			isFullBackup = value;
		}

		protected virtual IVssBackup GetVssBackup()
		{
			return new VssBackup { ComponentMode = true };
		}

		public virtual void Dispose()
		{
			if ( vss == null )
			{
				return;
			}

			// FinishBackup is always called, even after failure, so the shadow-copy service sees
			// the backup end.
			var backupCompleteSucceeded = vss.FinishBackup();
			vss.Dispose();

			if ( backupCompleteSucceeded && backupSucceeded )
			{
				// Dates are read back from Exchange after FinishBackup, so the stored date is the
				// one Exchange recorded.
				var serverManager = new ServerManager( account );
				serverManager.SetActualBackupDates( new List<ExchangeDatabase> { database } );
				serverManager.Dispose();

				if ( IsFullBackup )
				{
					//Successful - Update Backup Date.
					backupRepository.SaveLastFullBackupDate( database.DatabaseID, account.Id, database.FullBackupDateActual );
				}
				else
				{
					//Successful - Update Backup Date.
					backupRepository.SaveLastIncrementalBackupDate( database.DatabaseID, account.Id, database.IncrementalBackupDateActual );
				} // end else
			}
		}

		/// <summary>
		/// Tells the background manager that the backup was successful. Only if
		/// this function is called will we tell the VSS that the backup has succeeded.
		/// This is principally to ensure that when something goes wrong we can tell the
		/// VSS that the backup went wrong too to prevent it from occuring in future.
		/// </summary>
		public void SetBackupSucceeded()
		{
			vss.SetBackupSucceeded();
			backupSucceeded = true;
		}

		public List<DataUnit> GetExchangeBackupset()
		{
			PrepareBackup( database.FileDescriptors );
			// Taken after the snapshot, so the timestamp marks when the snapshot was ready.
			backupInitialized = DateTime.Now;

			string format = GetStandardTimeStamp();

			var results = new List<DataUnit>();
			var bucketPath = database.WeakPath;
			var server = database.Server;
			// Strips the leading server name from the path, e.g. "SRV1\DB1" becomes "\DB1", and
			// then "Microsoft Exchange Server\DB1".
			if ( server != null && bucketPath.StartsWith( server.Name ) )
			{
				bucketPath = bucketPath.Substring( server.Name.Length );
			}

			bucketPath = ( @"Microsoft Exchange Server\" + bucketPath.TrimStart( '\\' ) );

			// Incremental sets carry only the .log files; full sets carry every file, database
			// included.
			var files = IsFullBackup ? database.GetFiles() : database.GetLogFiles();
            foreach ( var file in files )
            {
	            var backupsetFile = new ExchangeBackupsetFile( file, string.Format( format, bucketPath ), account.Login, this );
	            results.Add( backupsetFile );
            }

            return results;
		}

        private string GetStandardTimeStamp()
        {
            var timeStamp = backupInitialized.ToString( DateTimeFormat );
            // Full: "#[2024-01-05_0930AM]#". Incremental adds the last known full date first:
            // "#[full][now]#".
            var str = "#[";
            if ( IsFullBackup )
            {
	            str += timeStamp + "]#";
            }
            else
            {
                str += database.FullBackupDateKnown.ToString( DateTimeFormat ) + "][" + timeStamp + "]#";
            }

            return str;
        }

        /// <summary>
        /// Creates a shadow copy of the source files.
        /// </summary>
        protected virtual void PrepareBackup( IEnumerable<string> sourceFiles )
        {
            // Order matters: select the component, take the snapshot, then declare the backup
            // type.
            vss.ExamineComponents( OperationType.MsExchange, database.DatabaseID );
            vss.CreateSnapshot( sourceFiles );
            vss.PreBackup( IsFullBackup ? VssBackupType.Full : VssBackupType.Incremental );
        }

        /// <summary>
        /// Gets the backup stream of the file.
        /// </summary>
        /// <param name="localPath">File to get the backup stream for</param>
        /// <returns>The backup stream of the of the source file, if file exists in shadow copy. Otherwise, Stream.Null is returned.</returns>
        public Stream GetSnapshotFileStream( string localPath )
        {
            if ( !SnapshotFileExists( localPath ) )
            {
                return Stream.Null;
            }
            return vss.GetStream( localPath );
        }

        public bool SnapshotFileExists( string localPath )
        {
            // Checks the file's path inside the snapshot, not the live file.
            return Alphaleonis.Win32.Filesystem.File.Exists( vss.GetSnapshotPath( localPath ) );
        }
	}
}
