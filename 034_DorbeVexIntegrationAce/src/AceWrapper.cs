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

			//check if final file already exists and deletes it if so
			FileInfo finalZipFileInfo = new FileInfo(finalFile);
			// An existing archive is removed first, so the new one does not mix with old contents.
			if (finalZipFileInfo.Exists)
			{
				finalZipFileInfo.Delete();
			}
			
			AceWrap aceWrap = new AceWrap();

			aceWrap.Progress += aceWrap_Progress;

            //activating ace dll with specified directory reference
			if (aceWrap.CallAceInitDll(archiveDir))
				aceWrap.CallAceAdd(finalFile, initialFile, String.Empty, 0, false);
			
			// Unsubscribing lets this wrapper be released along with the AceWrap, and stops later
			// reports from reaching it.
			aceWrap.Progress -= aceWrap_Progress;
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
			if (aceWrap.CallAceInitDll(finalDirectory))
			{
				// A failed extraction returns false instead of throwing, so it is only logged and
				// callers see no error.
				string resultMessage = aceWrap.CallAceExtract(initialFile, finalDirectory, 0) ? 
					VALSAFEN.Uncompressing_File_Successful : 
					VALSAFEN.Uncompressing_File_Error;

                SysLog.Info(resultMessage, initialFile);
			}

			aceWrap.Progress -= aceWrap_Progress;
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
