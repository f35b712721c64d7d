using System;
using System.IO;

using DorbeVex.Common;

namespace DorbeVex.Integration.Ace
{
	/// <summary>
	/// Provides Ace archive compression and uncompression capability
	/// to the .NET environment.
	/// </summary>
	public class AceWrapper
	{
		#region Methods

		/// <summary>
		/// Compresses an initial file to an archive file.
		/// </summary>
		/// <param name="initialFile">Initial file path.</param>
		/// <param name="finalFile">Final .ace file path.</param>
		public void CompressFile(string initialFile, string finalFile)
		{
			Guard.AgainstNullOrEmpty(initialFile, "initialFile");
			Guard.AgainstNullOrEmpty(finalFile, "finalFile");

			// The archive's folder is handed to the Ace library when it is initialised, so a bare
			// file name gives a null folder here.
			string archiveDir = new FileInfo(finalFile).DirectoryName;

			//check if final file already exists and moves it aside if so
			FileInfo finalZipFileInfo = new FileInfo(finalFile);
			// An existing archive is moved aside first, so the new one does not mix with old contents;
			// it is put back if no new archive is written.
			string backup = null;
			if (finalZipFileInfo.Exists)
			{
				backup = Path.Combine(archiveDir, Path.GetRandomFileName());
				finalZipFileInfo.MoveTo(backup);
			}
			
			AceWrap aceWrap = new AceWrap();

			aceWrap.Progress += aceWrap_Progress;

			bool compressed = false;
			try
			{
				//activating ace dll with specified directory reference
				compressed = aceWrap.CallAceInitDll(archiveDir) &&
					aceWrap.CallAceAdd(finalFile, initialFile, String.Empty, 0, false);
			}
			finally
			{
				// Unsubscribing lets this wrapper be released along with the AceWrap, and stops later
				// reports from reaching it.
				aceWrap.Progress -= aceWrap_Progress;

				if (backup != null)
				{
					if (File.Exists(finalFile))
						File.Delete(backup);
					else
						File.Move(backup, finalFile);
				}
			}

			if (!compressed)
				throw new IOException("Ace compression failed for " + finalFile);
		}

		/// <summary>
		/// Extracts data from an archive file to a specified directory.
		/// </summary>
		/// <param name="initialFile">Initial file path.</param>
		/// <param name="finalDirectory">Final directory path.</param>
		public void ExtractFile(string initialFile, string finalDirectory)
		{
			// Unlike CompressFile, the arguments are not checked here; callers pass values that
			// are already validated.
			AceWrap aceWrap = new AceWrap();

			aceWrap.Progress += aceWrap_Progress;

			//activating ace dll with specified directory reference
			bool extracted = false;
			if (aceWrap.CallAceInitDll(finalDirectory))
			{
				// A failed extraction returns false instead of throwing, so it is logged here and
				// reported to callers as an exception below.
				extracted = aceWrap.CallAceExtract(initialFile, finalDirectory, 0);
				string resultMessage = extracted ? 
					VALSAFEN.Uncompressing_File_Successful : 
					VALSAFEN.Uncompressing_File_Error;

                SysLog.Info(resultMessage, initialFile);
			}

			aceWrap.Progress -= aceWrap_Progress;

			if (!extracted)
				throw new IOException("Ace extraction failed for " + initialFile);
		}

		protected void OnProgress(long progressSize, long totalSize)
		{
			if (Progress != null) 
			{
				Progress(progressSize, totalSize);
			}
		}
		/// <summary>
		/// Forwards AceWrap progress to this object's own subscribers; the values are passed on
		/// unchanged.
		/// </summary>
		void aceWrap_Progress(long progressSize, long totalSize)
		{
			OnProgress(progressSize, totalSize);
		}

		#endregion

		#region Events

		public event Action<long, long> Progress;

		#endregion

	}
}
