/*
 * Holds one Exchange database found by ServerManager: its id, the file path and specification
 * pairs the VSS writer reported, its accumulated size, whether the user selected it, and two pairs
 * of full and incremental backup dates. The Known dates come from the local repository and the
 * Actual dates come from Exchange itself. ServerBackupManager saves the Actual dates after a
 * successful backup. File lists are expanded from disk on each call instead of being stored.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using System;
using System.Linq;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.ShadowCopy;
using DorbeVex.Common;
using Alphaleonis.Win32.Filesystem;

namespace DorbeVex.Client.Library.Core.ServerBackup
{
	public class ExchangeDatabase : ContainerDataUnit
	{
		private string databaseFile;
		private readonly List<FileDescriptor> fileDescriptors;
		/// <summary>
		/// Actual dates stay at MinValue until Exchange reports one. ServerBackupRepository rejects
		/// MinValue, so saving a date that was never set throws.
		/// </summary>
		private DateTime fullBackupDateActual = DateTime.MinValue;
		private DateTime incrementalBackupDateActual = DateTime.MinValue;
		/// <summary>
		/// Known dates are filled from the repository row. An incremental backup's timestamp embeds
		/// FullBackupDateKnown.
		/// </summary>
		private DateTime fullBackupDateKnown = DateTime.MinValue;
		private DateTime incrementalBackupDateKnown = DateTime.MinValue;
		private bool selectedForBackup;
		private string databaseId;
		private long size;
        
		public ExchangeDatabase( string name, string id )
			: base( name )
		{
			SetDatabaseId( id );
			fileDescriptors = new List<FileDescriptor>();
		}

		public DateTime FullBackupDateActual
		{
			get
			{
				return fullBackupDateActual;
			}

			set
			{
				fullBackupDateActual = value;
			}
		}

		public DateTime IncrementalBackupDateActual
		{
			get
			{
				return incrementalBackupDateActual;
			}

			set
			{
				incrementalBackupDateActual = value;
			}
		}

		public DateTime FullBackupDateKnown
		{
			get
			{
				return fullBackupDateKnown;
			}

			set
			{
				fullBackupDateKnown = value;
			}
		}

		public DateTime IncrementalBackupDateKnown
		{
			get
			{
				return incrementalBackupDateKnown;
			}

			set
			{
				incrementalBackupDateKnown = value;
			}
		}

		public bool SelectedForBackup
		{
			get
			{
				return selectedForBackup;
			}
			set
			{
				selectedForBackup = value;
			}
		}

		public string DatabaseID
		{
			get
			{
				return databaseId;
			}
		}

		private void SetDatabaseId( string value )
		{
			databaseId = value;
		}

		/// <summary>
		/// Null when there is no parent or the parent is not a Server.
		/// </summary>
		public Server Server
		{
			get
			{
				return Parent as Server;
			}
		}

		public override long Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}

		public string DatabaseFile
		{
			get
			{
				// Cached after the first hit, which is the first expanded file ending in ".edb"
				// (case-sensitive match). If none is found the field stays null, so the disk is
				// searched again on the next read. ServerManager compares this value with
				// Exchange's EdbFilePath.
				if ( databaseFile == null )
				{
					foreach ( string file in GetFiles().Where( b => b.EndsWith( ".edb" ) ) )
					{
						databaseFile = file;
						break;
					}
				}
				return databaseFile;
			}
		}

		public IEnumerable<string> FileDescriptors
		{
			get
			{
				// Yields the raw pattern strings without expanding wildcards; for example, path
				// C:\DB with specification *.edb gives C:\DB\*.edb. ServerBackupManager passes
				// these to the snapshot.
				return fileDescriptors.Select( b => Alphaleonis.Win32.Filesystem.Path.Combine( b.Path, b.Specification ) );
			}
		}

		public void AddFile( string path, string specification )
		{
			fileDescriptors.Add( new FileDescriptor( path, specification ) );
		}

		public IEnumerable<string> GetFiles()
		{
			// Deferred: each enumeration lists the directories again, so the result follows the
			// current disk contents.
			return fileDescriptors.SelectMany( b => Alphaleonis.Win32.Filesystem.Directory.GetFiles( b.Path, b.Specification ) );
		}

		public IEnumerable<string> GetLogFiles()
		{
			// Incremental backups send only these files.
			return GetFiles().Where( b => b.EndsWith( ".log" ) );
		}

		public struct FileDescriptor
		{
			private string path;
			private string specification;

			public FileDescriptor( string path, string specification )
				: this()
			{
				SetPath( path );
				SetSpecification( specification );
			}

			public string Path
			{
				get
				{
					return path;
				}
			}

			private void SetPath( string value )
			{
				path = value;
			}

			public string Specification
			{
				get
				{
					return specification;
				}
			}

			private void SetSpecification( string value )
			{
				specification = value;
			}
		}

		public override bool Exists()
		{
			throw new NotSupportedException();
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
