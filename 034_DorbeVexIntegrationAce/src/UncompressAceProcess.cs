/*
 * Runs one Ace extraction through AceWrapper and reports it through the Starting, Progress and
 * Finished events, plus State and ErrorMessage, which a caller reads afterward. The constructor
 * sets the archive path and target directory, and the setters can replace them before Start. Start
 * moves State from NotStarted to Running, then to Finished or Error, and raises Finished whether
 * extraction succeeds or fails.
 */
using System;

using DorbeVex.Common;

namespace DorbeVex.Integration.Ace
{
	public class UncompressAceProcess : IUncompressable
	{
		#region Fields

		private string compressedFile;
		private string uncompressedDir;
		private UncompressState state;
		private string errorMessage;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the UncompressAceProcess class.
		/// </summary>
		public UncompressAceProcess(string archiveFile, string finalDirectory)
		{
			Guard.AgainstNullOrEmpty(archiveFile, "archiveFile");
			Guard.AgainstNullOrEmpty(finalDirectory, "finalDirectory");

			compressedFile = archiveFile;
			uncompressedDir = finalDirectory;
			state = UncompressState.NotStarted;
		}

		#endregion

		#region Properties

		public string ArchiveFileName
		{
			set { compressedFile = value; }
		}

		public string DestinationDir
		{
			set { uncompressedDir = value; }
		}

		#endregion

		#region Methods

		public void Start()
		{
			try
			{
				state = UncompressState.Running;

				OnStarting();
				
				AceWrapper acewrap = new AceWrapper();
				acewrap.Progress += new Action<long, long>(OnUncompressProgress);
				acewrap.ExtractFile(compressedFile, uncompressedDir);
				acewrap.Progress -= new Action<long, long>(OnUncompressProgress);

				state = UncompressState.Finished;
				// Resetting to empty keeps a successful rerun from still showing an earlier
				// failure's message.
				errorMessage = String.Empty;
			}
			catch (Exception e)
			{
				// Every failure is caught here rather than passed on, including the IOException
				// that ExtractFile throws when extraction returns false, so callers learn of it
				// only through State and ErrorMessage.
				SysLog.Error(e, "Uncompressing Failed");

				errorMessage = e.Message;
				state = UncompressState.Error;
			}
			finally
			{
				// This runs after State is set, so Finished handlers can read the final State and
				// ErrorMessage.
				OnFinished();
			}
		}

		public string ErrorMessage
		{
			get { return errorMessage; }
		}

		protected void OnProgress(long progressSize, long totalSize)
		{
			if (Progress != null) 
			{
				Progress(progressSize, totalSize);
			}
		}
		
		protected void OnStarting()
		{
			if (Starting != null)
			{
				Starting(this, EventArgs.Empty);
			}
		}

		protected void OnFinished()
		{
			if (Finished != null)
			{
				Finished(this, EventArgs.Empty);
			}
		}

		private void OnUncompressProgress(long sizeUncompressed, long totalSize)
		{
			OnProgress(sizeUncompressed, totalSize);
		}

		#endregion

		#region Events

		public event Action<long, long> Progress;

		public event EventHandler Starting;

		public event EventHandler Finished;

		public UncompressState State
		{
			get { return state; }
		}
		#endregion
	}
}
