/*
 * Discovers Exchange databases through the VSS Exchange writer and reconciles them with Exchange
 * and the local repository. GetExchageServers walks the writer's components into Server nodes with
 * ExchangeDatabase children and loads each database's saved selection and known dates. It then
 * queries Exchange through PowerShell Get-MailboxDatabase for the actual backup dates and drops
 * databases that Exchange no longer reports. LoadDatabasesForBackup filters that tree down to
 * selected databases, and SaveForBackup writes the selections back. The VSS object is created in
 * the constructor and released by Dispose.
 */
using System;
using Alphaleonis.Win32.Filesystem;
using System.Linq;
using DorbeVex.Client.Library.Exceptions;
using System.Management.Automation.Runspaces;
using DorbeVex.Client.Library.Core.User;
using Alphaleonis.Win32.Vss;
using DorbeVex.Common;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.ShadowCopy;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.Client.Library.Core.ServerBackup
{
	public class ServerManager : IDisposable
	{
		private readonly VssBackup vss;
		private readonly Account account;
		private readonly ServerBackupRepository backupRepository;

		public ServerManager( Account account )
		{
			Guard.AgainstNull( account, "account" );
			vss = GetVssBackup();
			this.account = account;
			this.backupRepository = new ServerBackupRepository();
		}

		/// <summary>
		/// Called from the constructor, so an override runs before account and backupRepository are
		/// assigned.
		/// </summary>
		protected virtual VssBackup GetVssBackup()
		{
			return new VssBackup { ComponentMode = true };
		}

		/// <summary>
		/// Implements the Dispose interface. Closes the connection
		/// to the VSS components.
		/// </summary>
		public void Dispose()
		{
			// Only releases VSS. No backup is finished here, unlike ServerBackupManager.Dispose.
			vss.Dispose();
		}

		/// <summary>
		/// Gets a list of Exchange servers and Exchange storage groups.
		/// </summary>
		/// <returns>Returns an array of {Server} objects or an empty list.</returns>
		public IEnumerable<Server> GetExchageServers()
		{
			List<Server> servers = null;
			foreach ( IVssExamineWriterMetadata writer in vss.Writers )
			{
				if ( writer.IsExchange() )
				{
					if ( SysLog.Log.IsInfoEnabled )
					{
						SysLog.Info( "looking for writer: microsoft exchange writer" );
					}

					servers = AnalyseDatabaseMetaData( writer );
				}
			}

			// servers may still be null here; in that case the Server overload returns at once.
			SetActualBackupDates( servers );
			return servers ?? new List<Server>();
		}

        /// <summary>
        /// Checks Exchange info store that database still exists.
        /// </summary>
        /// <param name="exchangeDatabases"></param>
        /// <returns>Returns non-existent databases.</returns>
		public virtual IEnumerable<ExchangeDatabase> SetActualBackupDates( IEnumerable<ExchangeDatabase> exchangeDatabases )
		{
			// Null input yields an empty list, meaning no database is reported as missing.
			if ( exchangeDatabases == null )
			{
				return new List<ExchangeDatabase>();
			}

			RunspaceConfiguration rsConfig = RunspaceConfiguration.Create();
			bool snapinLoaded = false;
			// The Exchange 2010 admin snap-in is tried first. Any failure, including a reported
			// PSSnapInException, is logged and falls through to the 2007 snap-in.
			try
			{
				PSSnapInException snapException;
				rsConfig.AddPSSnapIn( "Microsoft.Exchange.Management.PowerShell.Admin", out snapException );
				if ( snapException != null )
				{
					throw new VALSAFENException( "Loading Powershell snapln", snapException );
				}
				snapinLoaded = true;
			}
			catch ( Exception )
			{
				SysLog.Info( string.Format( "Exchange 2010 snapin not found. Trying Exchange 2007 snapin" ) );
			}

			//If failed with E2010 PS_snapin, then try E2007 PS_Snapin
			if ( !snapinLoaded )
			{
				// If the 2007 snap-in also fails, the error propagates wrapped in
				// VALSAFENException and no dates are updated.
				try
				{
					PSSnapInException snapException;
					rsConfig.AddPSSnapIn( "Microsoft.Exchange.Management.ExchangeSnapin", out snapException );
					if ( snapException != null )
					{
						throw new VALSAFENException( "Loading Powershell snapln", snapException );
					}
				}
				catch ( Exception ex )
				{
					throw new VALSAFENException( "Loading Powershell snapln", ex );
				}
			}

			System.Collections.ObjectModel.Collection<System.Management.Automation.PSObject> psObjectCollection;
			using ( Runspace runSpace = RunspaceFactory.CreateRunspace( rsConfig ) )
			{
				runSpace.Open();

				using ( Pipeline pipeLine = runSpace.CreatePipeline() )
				{
					// Equivalent of Get-MailboxDatabase -Status. The Status switch makes Exchange
					// fill in the backup date properties read below.
					var cmd = new Command( "Get-MailboxDatabase" );
					cmd.Parameters.Add( new CommandParameter( "Status", true ) );
					pipeLine.Commands.Add( cmd );

					psObjectCollection = pipeLine.Invoke();
				}
			}
			var result = new List<ExchangeDatabase>();

			foreach ( var ed in exchangeDatabases )
			{
				// A database matches when the GUID string equals its DatabaseID, or when
				// EdbFilePath equals its DatabaseFile ignoring case; the first match wins.
				// DatabaseFile is searched on disk here if it is not yet cached.
				var psObject = psObjectCollection.FirstOrDefault( b => ( ( ( b.Properties["Guid"].Value ).ToString() == ed.DatabaseID ) ||
					( ( b.Properties["EdbFilePath"].Value ).ToString().Equals( ed.DatabaseFile, StringComparison.OrdinalIgnoreCase ) ) ) );
				if ( psObject != null )
				{
					object fullBackupDate = psObject.Properties["LastFullBackup"].Value;
					object incrementalBackupDate = psObject.Properties["LastIncrementalBackup"].Value;
					// A null property leaves the existing Actual value unchanged.
					if ( fullBackupDate != null )
						ed.FullBackupDateActual = ( DateTime )fullBackupDate;
					if ( incrementalBackupDate != null )
						ed.IncrementalBackupDateActual = ( DateTime )incrementalBackupDate;
				}
                else
                {
                    // Databases that Exchange does not report are returned so that callers can
                    // drop them.
                    result.Add( ed );
                }
			}
			
			return result;
		}

		protected virtual void SetActualBackupDates( IEnumerable<Server> servers )
		{
			if ( servers == null )
			{
				return;
			}

			foreach ( Server server in servers )
			{
				// Each child is cast to ExchangeDatabase, and a child of another type makes Cast
				// throw during enumeration.
				IEnumerable<ExchangeDatabase> nonExistentDatabases =
					SetActualBackupDates( server.Children( false ).Cast<ExchangeDatabase>() );

				// The returned list is fully built before this loop, so the server's children are
				// not changed while they are being enumerated.
				foreach ( ExchangeDatabase db in nonExistentDatabases )
				{
					server.Remove( db );
				}
			}
		}

		private List<Server> AnalyseDatabaseMetaData( IVssExamineWriterMetadata writer )
		{
			var _servers = new List<Server>();
			var _exchangeDatabases = new List<ExchangeDatabase>();
			// Selectable components sort first, so every database exists before the non-selectable
			// file-group components that carry its files look it up.
			foreach ( var wmComp in
				writer.Components
					.OrderByDescending( b => b.Selectable )
                      .ThenBy( b => b.Caption ) )
			{
				if ( wmComp.Type != VssComponentType.FileGroup )
				{
					continue;
				}

				if ( wmComp.Selectable )
				{
					// The server name is the last logical-path segment; for example, A\B\C gives
					// C. Names are matched case-insensitively, so repeated names reuse one node.
					var logicalPath = wmComp.LogicalPath.Split( '\\' ).Last();
					if ( SysLog.Log.IsInfoEnabled )
					{
						SysLog.Info( "validated logical path: [{0}]", logicalPath );
					}
					var server = _servers.Find( b => b.Name.Equals( logicalPath, StringComparison.InvariantCultureIgnoreCase ) );

					if ( server == null )
					{
						server = new Server( logicalPath );
						_servers.Add( server );
					}

					// Caption becomes the display name, and ComponentName becomes the DatabaseID
					// that is used as the repository key.
					var ed = new ExchangeDatabase( wmComp.Caption, wmComp.ComponentName );
					var dbState = backupRepository.GetBackupSettings(account, ed.DatabaseID);
					if ( dbState != null )
					{
						ed.SelectedForBackup = Convert.ToBoolean( dbState["bool_SelectedForBackup"] );
						var fullBackupDate = dbState["date_LastFullBackup"];
						var incrementalBackupDate = dbState["date_LastIncrementalBackup"];
						// A saved date is taken only when the column holds a value that is not
						// null or DBNull and has text. DateTime.Parse reads that text in the
						// current culture.
						if ( ( fullBackupDate != null ) && ( !Equals( fullBackupDate, System.DBNull.Value ) ) && ( fullBackupDate.ToString() != string.Empty ) )
						{
							ed.FullBackupDateKnown = DateTime.Parse( fullBackupDate.ToString() );
						}
						if ( ( incrementalBackupDate != null ) && ( !Equals( incrementalBackupDate, System.DBNull.Value ) ) && ( incrementalBackupDate.ToString() != string.Empty ) )
						{
							ed.IncrementalBackupDateKnown = DateTime.Parse( incrementalBackupDate.ToString() );
						}
					}

					server.Add( ed );
					_exchangeDatabases.Add( ed );
					if ( SysLog.Log.IsInfoEnabled )
					{
						SysLog.Info( "added storage group: [{0}] to database list. DatabaseId: [{1}]", ed.Name, ed.DatabaseID );
					}
				}
				else
				{
					// Attaches to the first database whose id appears after a backslash in the
					// logical path; for example, id X matches path A\X\logs. Components with no
					// match are ignored.
					var exchangeDatabase = _exchangeDatabases.Find(
						b => wmComp.LogicalPath.IndexOf( "\\" + b.DatabaseID ) != -1 );

					if ( exchangeDatabase != null )
					{
						// Bytes from the three file lists are summed and added to any size from
						// earlier components of the same database.
						var size = 0L;
						size += GetFilesSize( wmComp.Files );
						size += GetFilesSize( wmComp.DatabaseFiles );
						size += GetFilesSize( wmComp.DatabaseLogFiles );

						UpdateFileList( exchangeDatabase, wmComp.Files );
						UpdateFileList( exchangeDatabase, wmComp.DatabaseFiles );
						UpdateFileList( exchangeDatabase, wmComp.DatabaseLogFiles );

						exchangeDatabase.Size += size;
						if ( SysLog.Log.IsInfoEnabled )
						{
							SysLog.Info( "Size of database: [{0}], is now: [{1}]", exchangeDatabase.Name, exchangeDatabase.Size );
						}
					}
				}
			}

			return _servers;
		}

		private void UpdateFileList( ExchangeDatabase ed, IEnumerable<VssWMFileDescription> files )
		{
			foreach ( var file in files )
			{
				ed.AddFile( file.Path, file.FileSpecification );
			}
		}

		private long GetFilesSize( IEnumerable<VssWMFileDescription> files )
		{
			var result = 0L;
			foreach ( var file in files )
			{
				// Counts the files that currently match the pattern on disk.
				var actualFiles = System.IO.Directory.GetFiles( file.Path, file.FileSpecification );
				result += actualFiles.Sum( f => new FileInfo( f ).Length );
			}
			return result;
		}

		public IEnumerable<ExchangeDatabase> LoadDatabasesForBackup()
		{
			var servers = GetExchageServers();
			if ( servers == null )
			{
				return new ExchangeDatabase[0];
			}

			var result = new List<ExchangeDatabase>();
			foreach ( var srv in servers )
			{
				// Only databases flagged SelectedForBackup in the saved repository state are
				// returned.
				result.AddRange( srv.Children( false ).Cast<ExchangeDatabase>().Where( b => b.SelectedForBackup ) );
			}
			return result;
		}

		public void SaveForBackup( IEnumerable<Server> servers )
		{
			if ( servers == null )
			{
				return;
			}

			foreach ( var srv in servers )
			{
				foreach ( var item in srv.Children( false ) )
				{
					// Every child is assumed to be an ExchangeDatabase, and a child of another
					// type throws InvalidCastException.
					var ed = ( ( ExchangeDatabase )item );
					if ( SysLog.Log.IsInfoEnabled )
					{
						SysLog.Info( "Saving Database: [{0}] as selected for Backup [{1}]", ed.Name, ed.SelectedForBackup );
					}
					// Each database's flag is written. A deselected database updates an existing
					// row but never creates one.
					backupRepository.SaveExchangeDatabaseState( ed.DatabaseID, ed.SelectedForBackup, account.Id );
				}
			}
		}
	}
}
