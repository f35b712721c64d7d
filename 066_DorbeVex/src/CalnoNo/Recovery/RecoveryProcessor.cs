/*
 * Restores backed-up files from a server into a local folder, either synchronously through Run or
 * on a new thread through Start. Run sends the requested keys to a web service in batches. For
 * each returned record it downloads, decrypts and uncompresses one archive; for records with
 * several entries it does this for the first and last entries and merges them with an external
 * xd.exe patch. The result is then moved into the destination folder. Progress, item start, item
 * success and errors are reported through events built from a set of _current* fields that are
 * updated as each item moves along. Stop, Pause and Resume may be called from other threads: they
 * forward to the active download and set flags that CheckStop polls between steps.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Web.Services.Protocols;
using Microsoft.Win32;
using XceedEncryptionLib;
using VALSAFENTools;
using CalnoNo.WSUtilities;
using CalnoNo.WSPrecess1;
using CalnoNo.TordeTro;
using DorbeVex.Integration.Ace;
using IUncompressable = DorbeVex.Common.IUncompressable;
using UncompressState = DorbeVex.Common.UncompressState;

namespace CalnoNo.Recovery
{
	/// <summary>
	/// Class for processing recovery
	/// </summary>
   public class RecoveryProcessor
   {
		#region Private fields
		/// <summary>
		/// Number of keys sent to the web service in one call; with 75 files Run makes three calls
		/// carrying 30, 30 and 15 keys.
		/// </summary>
		private const int COUNT_ITEM_FOR_WS = 30;

		private Account _account;
		private StringCollection _filesList;
		private string _finalDirectory;
		private bool _includePath;
		/// <summary>
		/// Configured by InitializeCryptService and used only by DecryptFile; it stays null if
		/// initialization returns early because of a stop.
		/// </summary>
		private XceedEncryptionClass _xEncryption;
		/// <summary>
		/// Per-run folder built in Run; its Download, Uncompress and Delta subfolders are recreated
		/// for each item, and the whole folder is deleted when Run leaves its main try block.
		/// </summary>
		private string _tempDir;
		/// <summary>
		/// Asked what to do when the destination file already exists; it is invoked on the thread
		/// that runs Run.
		/// </summary>
		private OverrideCallback _overrideCallback;

		/// <summary>
		/// State of the item being processed, copied into every event argument object, so these
		/// fields must be updated before an event is raised. Size starts at -1 and version at 1
		/// until RecoveryService.GetFileInfo fills them for a key.
		/// </summary>
		private string _currentKey = null;
		private long _currentSize = -1;
		private int _currentVersion = 1;
		private string _currentFileName = null;
		private string _currentDesignationFolder = null;
		private RecoveryItemType _currentItemType = RecoveryItemType.Unknown;
		private int _currentStepProcessed = 0;
		private int _currentStepTotal = 0;
		private int _currentItemProcessed = 0;
		private int _currentItemTotal = 0;

		/// <summary>
		/// Non-null only while DownloadFile runs; it is assigned and cleared under lock(this), the
		/// same lock Stop, Pause and Resume take before forwarding to it.
		/// </summary>
		private DownloadAgent _downLoader = null;
		/// <summary>
		/// Written by Pause, Resume and Stop from other threads and read by CheckStop in its
		/// polling loop.
		/// </summary>
		private bool _pause = false;
		private bool _stop = false;
		#endregion

		public event RecoveryErrorHandler RecoveryError;
		public event RecoveryItemHandler RecoveryItemStart;
		public event RecoveryItemHandler RecoveryItemSuccess;
		public event RecoveryProgressHandler RecoveryProgress;
		public event FinishRecoverHandler Finish;

		#region Protected events
		/// <summary>
		/// Raises the RecoveryError event
		/// </summary>
		protected virtual void OnRecoveryError(RecoveryErrorType errorType, string message)
		{
			// Handlers run synchronously on whichever thread executes Run; after Start that is the
			// worker thread, not the caller's.
			if (RecoveryError != null)
			{
				// An error raised for a whole batch reports whatever key, name, version, size and
				// folder the fields last held.
				RecoveryError(this, new RecoveryErrorEventArgs(_currentKey, 
					_currentFileName, 
					_currentVersion, 
					_currentSize,
					_currentDesignationFolder,
					_currentItemProcessed,
					_currentItemTotal,
					errorType,
					message));
			}
		}

		/// <summary>
		/// Raises the RecoveryItemStart event
		/// </summary>
		protected virtual void OnRecoveryItemStart()
		{
			if (RecoveryItemStart != null)
			{
				RecoveryItemStart(this, GetRecoveryItemEventArgs());
			}
		}

		/// <summary>
		/// Raises the RecoveryItemSuccess event
		/// </summary>
		protected virtual void OnRecoveryItemSuccess()
		{
			if (RecoveryItemSuccess != null)
			{
				RecoveryItemSuccess(this, GetRecoveryItemEventArgs());
			}
		}

		
		/// <summary>
		/// Shared by the start and success events, so both report the same snapshot of the current
		/// item.
		/// </summary>
		private RecoveryItemEventArgs GetRecoveryItemEventArgs()
		{
			return new RecoveryItemEventArgs(_currentKey, 
				_currentFileName, 
				_currentVersion,
				_currentSize,
				_currentDesignationFolder,
				_currentItemProcessed,
				_currentItemTotal);

		}

		

		/// <summary>
		/// Raises the RecoveryProgress event
		/// </summary>
		protected virtual void OnRecoveryProgress(RecoveryProgressStep step, long byteProcessed, long byteTotal)
		{
			if (RecoveryProgress != null)
			{
				// Step counters travel with the byte counts; WorkWS progress is sent with 0 of 0
				// bytes because no transfer is under way.
				RecoveryProgress(this, new RecoveryProgressEventArgs(
					step,
					_currentItemType,
					byteProcessed,
					byteTotal,
					_currentStepProcessed,
					_currentStepTotal));
			}
		}

		/// <summary>
		/// Raises the Finish event
		/// </summary>
		protected virtual void OnFinish(RecoverResult result)
		{
			if (Finish != null)
			{
				Finish(this, new FinishRecoverEventArgs(result));
			}
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Account for recovering
		/// </summary>
		public Account Account
		{
			get
			{
				return _account;
			}
		}

		/// <summary>
		/// List of files to recover
		/// </summary>
		public StringCollection FilesList
		{
			get
			{
				return _filesList;
			}
		}
		
		/// <summary>
		/// Directory for recovering files
		/// </summary>
		public string FinalDirectory
		{
			get
			{
				return _finalDirectory;
			}
		}

		/// <summary>
		/// Do not or not recover source pathes
		/// </summary>
		public bool IncludePath
		{
			get
			{
				return _includePath;
			}
		}
		#endregion

		/// <summary>
		/// Creates a new instance of Recovery Processor
		/// </summary>
		/// <param name="account">Account for recovering</param>
		/// <param name="filesList">List of files to recover</param>
		/// <param name="finalDirectory">Directory for recovering files</param>
		/// <param name="includePath">Do not or not recover source pathes</param>
		public RecoveryProcessor(Account account, StringCollection filesList, string finalDirectory, bool includePath, OverrideCallback overrideCallback)
		{
			// Check input parameters
			if (account == null)
			{
				// All arguments except includePath are required. filesList is kept by reference,
				// not copied, and its count is taken once below for the item total, while Run
				// reads _filesList.Count afresh on each pass.
				throw new ArgumentNullException("account");
			}
			if (filesList == null)
			{
				throw new ArgumentNullException("filesList");
			}
			if (finalDirectory == null)
			{
				throw new ArgumentNullException("finalDirectory");
			}
			if (overrideCallback == null)
			{
				throw new ArgumentNullException("overrideCallback");
			}

			_account = account;
			_filesList = filesList;
			_finalDirectory = finalDirectory;
			_includePath = includePath;
			_overrideCallback = overrideCallback;
			_currentItemTotal = _filesList.Count;
		}

		#region Recovering
		/// <summary>
		/// Download file
		/// </summary>
		/// <param name="url">File url</param>
		/// <param name="fullName">Full path for saving file</param>
		public DownloadResult DownloadFile(string url, string fullName)
		{
			// Blocks the caller: Result is read as soon as Start returns and the agent is then
			// dropped. Any Progress events the agent raises while attached are forwarded as
			// DownloadItem progress.
			SysLog.Trace(SysLog.Type.Detailed, "Downloading file " + fullName);
			lock(this)
			{
				// Assigned under the lock so a concurrent Stop, Pause or Resume sees either no
				// agent or this one.
				_downLoader = new DownloadAgent(url, fullName);
			}
			_downLoader.Progress += new ProgressEventHandler(_downLoader_Progress);
			_downLoader.Start();
			_downLoader.Progress -= new ProgressEventHandler(_downLoader_Progress);
			DownloadResult result = _downLoader.Result;
			lock(this)
			{
				_downLoader = null;
			}
			return result;
		}

		private void _downLoader_Progress(object sender, ProgressEventArgs args)
		{
			OnRecoveryProgress(RecoveryProgressStep.DownloadItem, args.BytesDownloaded, args.BytesTotal);
		}

		/// <summary>
		/// Produces resultFile from one entry of rec.AdditionalInfo: download to download.bin,
		/// decrypt to decrypt.bin, uncompress into a fresh Uncompress folder, then move the
		/// matching extracted file. It returns false after reporting an error, or without an error
		/// event when stopped or aborted, and Run then skips to the next record.
		/// </summary>
		private bool DownloadDecryptUncompress(WSUtilities.Recovery rec, int recIndex, string resultFile)
		{
			if (CheckStop())
			{
				return false;
			}

			// Clear Download folder
			string tempDloadDir = RecoveryService.ClearFolder(_tempDir + "Download\\");
			// ClearFolder signals failure with an empty string; on success it returns the path the
			// item files below are built on.
			if (tempDloadDir == string.Empty)
			{
				OnRecoveryError(RecoveryErrorType.ClearFolder, "Error clering folder " + _tempDir + "Download\\");
				return false;
			}

			// Clear Uncompress folder
			string tempUncompDir = RecoveryService.ClearFolder(_tempDir + "Uncompress\\");
			if (tempUncompDir == string.Empty)
			{
				OnRecoveryError(RecoveryErrorType.ClearFolder, "Error clering folder " + _tempDir + "Uncompress\\");
				return false;
			}


			try
			{
				// Checking archive aceMode
				_RecoveryInfo ri = rec.AdditionalInfo[recIndex];
				// The archive type depends on whether ".ace" occurs after the first character
				// anywhere in the server name: "a.ace" and "a.ace.zip" both select ACE, and
				// anything else is treated as ZIP.
				string compExt = ri.ServerFileName.LastIndexOf(".ace") > 0 ? ".ace" : ".zip";

				// DOWNLOAD
				string url = rec.DownLoadPath + "?rand2=" + ri.VListPK + "&rand3=" + ri.DeltaPK;
				string downloadedFile = tempDloadDir + "download.bin";
				string decryptedFile = tempDloadDir + "decrypt.bin";

				// Counts this entry as one more processed item on top of the position Run assigned
				// to the record.
				_currentItemProcessed++;

				if (CheckStop())
				{
					return false;
				}
				DownloadResult dRes = DownloadFile(url, downloadedFile);
				if (CheckStop())
				{
					return false;
				}
				// Only Aborted and ServerError stop here; every other result goes on to
				// decryption.
				switch (dRes)
				{
					case DownloadResult.Aborted:
						// An aborted download returns false without raising an error event.
						return false;

					case DownloadResult.ServerError:
						OnRecoveryError(RecoveryErrorType.Download, "Error clering folder " + _tempDir + "Download\\");
						return false;
				}

				// The step counter advances once after download and once after decryption, on top
				// of the 0 Run set for the record.
				_currentStepProcessed++;
				// Decryption is announced only with the downloaded size; DecryptFile reports no
				// byte progress of its own.
				OnRecoveryProgress(RecoveryProgressStep.DecryptItem, 0, new FileInfo(downloadedFile).Length);

				if (!DecryptFile(downloadedFile, decryptedFile))
				{
					OnRecoveryError(RecoveryErrorType.Decrypt, "Error decrypt file.");
					return false;
				}

				if (CheckStop())
				{
					return false;
				}

				_currentStepProcessed++;
				long total = new FileInfo(decryptedFile).Length;
				OnRecoveryProgress(RecoveryProgressStep.UncompressItem, 0, total);

				IUncompressable uncompProccess;
				if (compExt == ".ace")
				{
					uncompProccess = new UncompressAceProcess(decryptedFile, tempUncompDir);
				}
				else
				{
					uncompProccess = new UncompressZip64Process(decryptedFile, tempUncompDir);
				}
				// State is read as soon as Start returns, and anything other than Success is
				// reported as an Uncompress error.
				uncompProccess.Start();
				if (uncompProccess.State != UncompressState.Success)
				{
					OnRecoveryError(RecoveryErrorType.Uncompress, "Error uncompress file.");
					return false;
				}

				if (CheckStop())
				{
					return false;
				}

				OnRecoveryProgress(RecoveryProgressStep.UncompressItem, total, total);

				// Only the first extracted file whose name contains "_{" after its first character
				// is kept, and it is moved to resultFile with its folder created as needed. The
				// other extracted files go with the folder in finally.
				foreach(FileInfo fi in new DirectoryInfo(tempUncompDir).GetFiles())
				{
					if (fi.Name.IndexOf("_{") > 0)
					{
						FileInfo fin = new FileInfo(resultFile);
						if (!fin.Directory.Exists)
						{
							fin.Directory.Create();
						}
						fi.MoveTo(resultFile);
						break;
					}
				}

				// Clears attributes such as read-only so later moves and deletes succeed. If no
				// extracted name matched, resultFile is missing, this call throws, and the catch
				// below reports an Unknown error.
				File.SetAttributes(resultFile, FileAttributes.Normal);

				return true;
			}
			catch(Exception ex)
			{
				SysLog.LogError(ex, "Error in DownloadDecryptUncompress");
				OnRecoveryError(RecoveryErrorType.Unknown, "Error in DownloadDecryptUncompress");
				return false;
			}
			finally
			{
				// Runs on every exit, including stop and error returns, so the download and
				// uncompress folders are removed whatever the outcome.
				RecoveryService.DeleteFolder(tempDloadDir);
				RecoveryService.DeleteFolder(tempUncompDir);
			}
		}

		/// <summary>
		/// Start recovering
		/// </summary>
		public void Start()
		{
			// Each call starts a new thread running Run; the caller learns the outcome only
			// through the Finish event.
			Thread t = new Thread(new ThreadStart(RunAsynch));
			t.Start();
		}

		private void RunAsynch()
		{
			// The returned result is discarded here; Finish has already carried it to subscribers.
			Run();
		}

		/// <summary>
		/// Start recovering
		/// </summary>
		/// <returns>Successfully if it is successfull, in other way Aborted</returns>
		public RecoverResult Run()
		{
			// Reset so a processor that was stopped earlier can run again.
			_pause = false;
			_stop = false;

			SysLog.Trace(SysLog.Type.Detailed, "Restore data from server");

			// An empty list finishes at once, without contacting the service or creating a
			// temporary folder.
			if (_filesList.Count == 0)
			{
				OnFinish(RecoverResult.Successfully);
				return RecoverResult.Successfully;
			}

			OnRecoveryProgress(RecoveryProgressStep.WorkWS, 0, 0);

			// Encryption inicialization
			try
			{
				// A thrown error ends the run as FatalError. A stop during initialization returns
				// normally after raising Finish, and the CheckStop below then returns Aborted.
				InitializeCryptService(_account.Login, _account.Password);
			}
			catch (Exception e)
			{
				OnRecoveryError(RecoveryErrorType.WS, "Error geting cryp key: " + e.Message);
				OnFinish(RecoverResult.FatalError);
				return RecoverResult.FatalError;
			}

			if (CheckStop())
			{
				OnFinish(RecoverResult.Aborted);
				return RecoverResult.Aborted;
			}

			// Init temo directory
			_tempDir = Services.VALSAFENApplicationPath + "\\Temporary\\" + Guid.NewGuid().ToString() + "\\";
			SysLog.Trace("Temp folder:\"{0}\".", _tempDir);

			SysLog.Trace("Set temporary, recover and other directories names");

			// Add '\' at final directpru firstly;
			if (_finalDirectory != string.Empty)
			{
				// Applies only to a non-empty directory: "D:\Restore" becomes "D:\Restore\" so
				// names can be appended directly. An empty value stays empty, which also turns off
				// the IncludePath layout below.
				if (_finalDirectory[_finalDirectory.Length - 1] != '\\')
				{
					_finalDirectory += "\\";
				}
			}

			try
			{
				// Walks the list in slices of COUNT_ITEM_FOR_WS, one web service call per slice.
				for (int i = 0; i < _filesList.Count; i += COUNT_ITEM_FOR_WS)
				{
					OnRecoveryProgress(RecoveryProgressStep.WorkWS, 0, 0);

					if (CheckStop())
					{
						OnFinish(RecoverResult.Aborted);
						return RecoverResult.Aborted;
					}

					// The last slice may be short: with 75 files and i = 60, count is min(15, 30)
					// = 15.
					int count = Math.Min(_filesList.Count - i, COUNT_ITEM_FOR_WS);
					string[] wsFileList = new string[count];
					for (int j = 0; j < count; j++)
					{
						wsFileList[j] = _filesList[i + j];
					}
					string recToken = string.Empty;
					WSUtilities.Recovery[] recoveries;
					try
					{
						SysLog.Trace(SysLog.Type.Detailed, "Run getMetaDataAboutFilesToRecover(...)");
						WSUtilities.utilities ws = WS.GetUtilities();

						// Started asynchronously and polled every 200 ms so a Stop can abort the
						// request instead of waiting for it to complete.
						IAsyncResult ar = ws.BegingetMetaDataAboutFilesToRecover(wsFileList, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"), _account.Login, recToken, null, null);
						while (!ar.IsCompleted)
						{
							Thread.Sleep(200);
							if (CheckStop())
							{
								ws.Abort();
								OnFinish(RecoverResult.Aborted);
								return RecoverResult.Aborted;
							}
						}
						
						// recToken goes in empty and comes back from the service; it is included
						// in the error text when no records are returned.
						recoveries = ws.EndgetMetaDataAboutFilesToRecover(ar, out recToken);
					}
					catch(Exception ex)
					{
						SysLog.LogError(ex, "getMetaDataAboutFilesToRecover");
						// Every key in the failed slice gets its own WS error, and continue moves
						// to the next slice, so one failed call does not end the run.
						for (int j = 0; j < wsFileList.Length; j++)
						{
							_currentKey = wsFileList[j];
							_currentItemProcessed = i + j + 1;

							RecoveryService.GetFileInfo(_currentKey, 
								out _currentSize,
								out _currentVersion);
							
							OnRecoveryError(RecoveryErrorType.WS, "Error get getMetaDataAboutFilesToRecover.");
						}
						continue;
					}

					if (CheckStop())
					{
						OnFinish(RecoverResult.Aborted);
						return RecoverResult.Aborted;
					}
					if (recoveries == null)
					{
						SysLog.LogError(null, "getMetaDataAboutFilesToRecover == null");
						// A null result is treated like a failed call: each key in the slice gets
						// a WS error, and the run goes on to the next slice.
						for	(int j = 0; j < wsFileList.Length; j++)
						{
							_currentKey = wsFileList[j];
							_currentItemProcessed = i + j + 1;
							
							RecoveryService.GetFileInfo(_currentKey, 
								out _currentSize,
								out _currentVersion);
							
							OnRecoveryError(RecoveryErrorType.WS, "Error get getMetaDataAboutFilesToRecover: " + recToken);
						}
					}
					else
					{
						if (CheckStop())
						{
							OnFinish(RecoverResult.Aborted);
							return RecoverResult.Aborted;
						}
						// Records are paired with the requested keys by position: recoveries[j] is
						// taken to describe wsFileList[j].
						for (int j = 0; j < recoveries.Length; j++)
						{
							if (CheckStop())
							{
								OnFinish(RecoverResult.Aborted);
								return RecoverResult.Aborted;
							}

							_currentKey = wsFileList[j];
							// Step count restarts for each record; DownloadDecryptUncompress and
							// the merge advance it.
							_currentStepProcessed = 0;
							_currentItemProcessed = i + j + 1;

							RecoveryService.GetFileInfo(_currentKey, 
								out _currentSize,
								out _currentVersion);

							WSUtilities.Recovery rec = recoveries[j];
							_currentFileName = new FileInfo(rec.FileName).Name;
							string finalDirectory = _finalDirectory;
							if (_includePath && _finalDirectory != string.Empty)
							{
								// Example: base "D:\Restore\", VSystemName "PC1" and FileName
								// "C:\Docs\a.txt" give DirectoryName "C:\Docs", then "C\Docs", and
								// the folder becomes "D:\Restore\PC1\C\Docs\".
								finalDirectory = _finalDirectory + rec.VSystemName + "\\" + new FileInfo(rec.FileName).DirectoryName.Replace(":", "") + "\\";
							}
							_currentDesignationFolder = finalDirectory;
							// The built folder comes from server-supplied names, so one that
							// resolves outside _finalDirectory, for example through ".." segments,
							// is reported and the record is skipped.
							if (_includePath && _finalDirectory != string.Empty && !IsInsideFolder(_finalDirectory, finalDirectory))
							{
								SysLog.Trace(SysLog.Type.Detailed, "Destination folder is outside of the recovery directory: " + finalDirectory);
								OnRecoveryError(RecoveryErrorType.ReplaceFile, "Invalid destination folder.");
								continue;
							}
							OnRecoveryItemStart();

							// Defining type of processing (BaseLine or File)
							if (rec.AdditionalInfo.Length > 1)
							{
								// More than one AdditionalInfo entry means the file is rebuilt
								// from the first and last entries; a single entry is restored
								// directly. This gives 7 and 3 as the step totals.
								_currentItemType = RecoveryItemType.BaseLine;
								_currentStepTotal = 7;
							}
							else
							{
								_currentItemType = RecoveryItemType.OneFile;
								_currentStepTotal = 3;
							}

							// Clear Delta folder
							string tempDeltaDir = RecoveryService.ClearFolder(_tempDir + "Delta\\");
							// The Delta folder is recreated empty for each record and deleted in
							// the finally below.
							if (tempDeltaDir == string.Empty)
							{
								OnRecoveryError(RecoveryErrorType.ClearFolder, "Error clering folder " + _tempDir + "Delta\\");
								continue;
							}
							
							try
							{
								// Downloading
								string firstDeltaFile = tempDeltaDir + "delta1.bin";
								string deltaFile = firstDeltaFile;
								SysLog.Trace(SysLog.Type.Detailed, "Recovering file: " + rec.FileName);
							
								// Downloading, decrypting, uncompressing of first fileFolder
								if (!DownloadDecryptUncompress(rec, 0, firstDeltaFile))
								{
									// The failure was already reported inside; continue still runs
									// the finally, so the Delta folder is cleared.
									continue;
								}

								if (CheckStop())
								{
									OnFinish(RecoverResult.Aborted);
									return RecoverResult.Aborted;
								}

								if (rec.AdditionalInfo.Length > 1)
								{
									// Progress events for the second entry and the merge report
									// the Increment type.
									_currentItemType = RecoveryItemType.Increment;
		
									// Downloading, decrypting, uncompressing of second fileFolder
									string secondDeltaFile = tempDeltaDir + "delta2.bin";
									// The merged output replaces delta1.bin as the file moved at
									// the end; single-entry records move delta1.bin itself.
									deltaFile = tempDeltaDir + "resultXD.bin";
									if (!DownloadDecryptUncompress(rec, rec.AdditionalInfo.Length - 1, secondDeltaFile))
									{
										continue;
									}
		
									if (CheckStop())
									{
										OnFinish(RecoverResult.Aborted);
										return RecoverResult.Aborted;
									}

									_currentStepProcessed++;
									// Merge progress is sized as the sum of both inputs, for
									// example 4 000 + 1 000 = 5 000 bytes.
									long total = new FileInfo(firstDeltaFile).Length + new FileInfo(secondDeltaFile).Length;
									OnRecoveryProgress(RecoveryProgressStep.MergingBaseIncrementItem, 0, total);

									//Patch 
									Process xd = new Process();
									xd.StartInfo.CreateNoWindow = true; 
									// xd.exe receives the patch command, then the last entry, the
									// first entry and the output path, in that order.
									xd.StartInfo.Arguments = string.Format("patch \"{0}\" \"{1}\" \"{2}\"", secondDeltaFile, firstDeltaFile, deltaFile);
									xd.StartInfo.FileName = Services.VALSAFENApplicationPath + "\\xd.exe";
									xd.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

									try 
									{
										DateTime dt = DateTime.Now;
										xd.Start();
										// Waits with no timeout. Success is judged only by whether
										// the output file exists; the exit code is not read.
										xd.WaitForExit();
										TimeSpan ts = DateTime.Now - dt;
										SysLog.Trace(SysLog.Type.Detailed, string.Format("Time executing xd.exe = {0} ms.", ts.TotalMilliseconds));
										if (!File.Exists(deltaFile))
										{
											SysLog.Trace(SysLog.Type.Detailed, rec.FileName + " has not been created by xd.exe .");
											OnRecoveryError(RecoveryErrorType.Merging, "Error merging increment file");
											continue;
										}
									}
									catch(Exception e) 
									{
										SysLog.LogError(e, string.Format("Error patching file '{0}'.", rec.FileName));
										OnRecoveryError(RecoveryErrorType.Merging, "Error merging increment file");
										continue;
									}
									if (CheckStop())
									{
										OnFinish(RecoverResult.Aborted);
										return RecoverResult.Aborted;
									}
								}

								// Replace progress uses the size GetFileInfo gave for the key, not
								// the size of the rebuilt file.
								OnRecoveryProgress(RecoveryProgressStep.ReplaceItem, 0, _currentSize);
							
								// Copying file to final directory
								SysLog.Trace(SysLog.Type.Detailed, "Moving file.");
								try
								{
									if (!Directory.Exists(finalDirectory))
									{
										Directory.CreateDirectory(finalDirectory);
										SysLog.Trace("Create directory " + finalDirectory);
									}
									// The destination keeps the original file name inside the
									// chosen folder.
									string dest = finalDirectory + new FileInfo(rec.FileName).Name;
									if (File.Exists(dest))
									{
										SysLog.Trace(SysLog.Type.Detailed, "Final file already exists");
										// The callback may block, for example while a user
										// decides, so a stop is checked only after it returns.
										OverrideAction oa = _overrideCallback(dest);
										if (CheckStop())
										{
											OnFinish(RecoverResult.Aborted);
											return RecoverResult.Aborted;
										}
										switch (oa)
										{
											// Skip leaves the existing file untouched, and the
											// item is still reported through RecoveryItemSuccess
											// below.
											case OverrideAction.Skip:
												break;

											case OverrideAction.Override:
												// Clears attributes so a read-only destination can
												// be deleted before the move.
												File.SetAttributes(dest, FileAttributes.Normal);
												File.Delete(dest);
												File.Move(deltaFile, dest);
												File.SetAttributes(dest, FileAttributes.Normal);
												break;

											default:
												// Any other action reaches the general catch below
												// and is reported as a ReplaceFile error.
												throw new NotSupportedException();
										}
									}
									else
									{
										File.Move(deltaFile, dest);
										File.SetAttributes(dest, FileAttributes.Normal);
									}
									OnRecoveryItemSuccess();
									if (CheckStop())
									{
										OnFinish(RecoverResult.Aborted);
										return RecoverResult.Aborted;
									}
								}
								catch(PathTooLongException e)
								{
									// Caught before the general handler so an over-long path gets
									// its own message; both handlers report ReplaceFile and go on
									// to the next record.
									string message = "The specified path, file name, or both exceed the system-defined maximum length.";
									SysLog.LogError(e, message);
									OnRecoveryError(RecoveryErrorType.ReplaceFile, message);
								}
								catch(Exception e)
								{
									SysLog.LogError(e, "Error replace file.");
									OnRecoveryError(RecoveryErrorType.ReplaceFile, "Error replace file.");
								}
							}
							finally
							{
								RecoveryService.DeleteFolder(tempDeltaDir);
							}
						}
					}
				}
				// Reached after all slices even if individual items failed; per-item failures
				// surface only through RecoveryError.
				OnFinish(RecoverResult.Successfully);
				return RecoverResult.Successfully;
			}
			catch(Exception e)
			{
				SysLog.LogError(e, "Fatal Recovery Error");
				OnFinish(RecoverResult.FatalError);
				return RecoverResult.FatalError;
			}
			finally
			{
				// Clear temp directory
				SysLog.Trace(SysLog.Type.Detailed, "Clear temporary directory");
				// Runs on every exit from the main try, including Aborted returns, and removes the
				// whole per-run folder.
				RecoveryService.DeleteFolder(_tempDir);
			}
		}
		#endregion

		/// <summary>
		/// Both paths are normalised with Path.GetFullPath and given a trailing backslash, so
		/// "D:\Restore2\" is not taken as inside "D:\Restore\". Comparison ignores case, and any
		/// path that cannot be resolved counts as outside.
		/// </summary>
		private static bool IsInsideFolder(string baseFolder, string path)
		{
			try
			{
				string fullBase = Path.GetFullPath(baseFolder);
				if (!fullBase.EndsWith("\\"))
				{
					fullBase += "\\";
				}
				string fullPath = Path.GetFullPath(path);
				if (!fullPath.EndsWith("\\"))
				{
					fullPath += "\\";
				}
				// Example: "D:\Restore\PC1\..\..\Other\" resolves to "D:\Other\", which does not
				// start with "D:\Restore\", so the result is false.
				return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Blocks the calling thread while paused, polling every 200 ms, then returns true once
		/// Stop has been called.
		/// </summary>
		private bool CheckStop()
		{
			while(_pause)
			{
				Thread.Sleep(200);
			}
			if (_stop)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Stop recovering
		/// </summary>
		public void Stop()
		{
			// Stops the live download first, under the same lock DownloadFile uses to publish the
			// agent.
			SysLog.Trace("Stop download");
			lock(this)
			{
				if (_downLoader != null)
				{
					_downLoader.Stop();
				}
			}
			// _pause is cleared after _stop is set, so a thread waiting in CheckStop leaves its
			// loop and sees the stop.
			_stop = true;
			_pause = false;
		}

		/// <summary>
		/// Suspend the recovering
		/// </summary>
		public void Pause()
		{
			// The current download is paused at once; other steps pause at their next CheckStop.
			lock(this)
			{
				if (_downLoader != null)
				{
					_downLoader.Pause();
				}
			}
			_pause = true;
		}

		/// <summary>
		/// Resume the recovering
		/// </summary>
		public void Resume()
		{
			lock(this)
			{
				if (_downLoader != null)
				{
					_downLoader.Resume();
				}
			}
			// Releases any thread waiting in CheckStop.
			_pause = false;
		}

		#region Decryption
		/// <summary>
		/// Инициализация параметров шифрования/дешифрования
		/// </summary>
		/// <param name="login">ID клиента</param>
		/// <param name="password">Пароль клиента</param>
		private void InitializeCryptService(string login, string password)
		{
			// Инициализация
			SysLog.Trace("Encryption settings initialization...");
			// Fetches key text for the login from the process web service, polling every 200 ms so
			// Stop can abort the request. It then gives _xEncryption a Rijndael method keyed from
			// that text with the size argument 128.
			try
			{
				CalnoNo.WSPrecess1.wsprocess1 process = WS.GetProcess();
					
				IAsyncResult result = process.Begingetenckey(login, password, null, null);
				while (!result.IsCompleted)
				{
					Thread.Sleep(200);
					if (CheckStop())
					{
						((WebClientProtocol)process).Abort();
						OnFinish(RecoverResult.Aborted);
						// Returns without configuring _xEncryption; Run's following CheckStop sees
						// the stop and ends with Aborted.
						return;
					}
				}
					
				string ktext = process.Endgetenckey(result);
				_xEncryption = new XceedEncryptionClass();
				XceedRijndaelEncryptionMethodClass em = new XceedRijndaelEncryptionMethodClass();
				_xEncryption.License(@"YOUR-XCEED-ENCRYPTION-LICENSE-KEY");
				em.SetSecretKeyFromPassPhrase(ktext, 128);
				_xEncryption.EncryptionMethod = em;
				SysLog.Trace("Encryption settings initialization has completed");
			}
			catch(Exception ex)
			{
				SysLog.Trace("Encryption settings initialization has failed with error: " + ex.Message);
				SysLog.LogError(ex, "EncryptionSettings.Ctor");
				// Rethrown so Run can report a WS error and finish with FatalError.
				throw;
			}
		}
		
		/// <summary>
		/// Decrypt file
		/// </summary>
		/// <param name="encryptedFile">Path to encrypted file</param>
		/// <param name="decryptedFile">Path to decrypted file</param>
		/// <returns>true if successfully</returns>
		private bool DecryptFile(string encryptedFile, string decryptedFile)
		{
			SysLog.Trace(SysLog.Type.Detailed, string.Format("Decrypting file {0}...", decryptedFile));
			try
			{
				// Дешифруем файл и сохраняем его во временную директорию
				object locker = null;
				// Decrypt-only processing writes decryptedFile; any exception becomes false, which
				// the caller reports as a Decrypt error.
				_xEncryption.ProcessFile(encryptedFile, 0, 0, EXEFileProcessing.pxDecryptOnly, true, decryptedFile, false, ref locker);
				SysLog.Trace(SysLog.Type.Detailed, string.Format("File {0} has been decrypted successfuly", decryptedFile));
				return true;
			}
			catch (Exception ex)
			{
				SysLog.LogError(ex, "Error decrypting file at DecryptFile()");
				SysLog.Trace(SysLog.Type.Detailed, string.Format("Error decrypting file {0}: {1}", decryptedFile, ex.Message));
				return false;
			}
		}
		#endregion
	}

	#region RecoveryProgressEventArgs
	/// <summary>
	/// Immutable snapshot of one progress report, filled from the processor's current item type and
	/// step counters.
	/// </summary>
	public class RecoveryProgressEventArgs : EventArgs
	{
		private RecoveryProgressStep _step;
		private RecoveryItemType _itemType;
		private long _byteProcessed;
		private long _byteTotal;
		private int _stepProcessed;
		private int _stepTotal;

		public RecoveryProgressEventArgs(RecoveryProgressStep step,
			RecoveryItemType itemType, 
			long byteProcessed,
			long byteTotal,
			int stepProcessed,
			int stepTotal)
		{
			_step = step;
			_itemType = itemType;
			_byteProcessed = byteProcessed;
			_byteTotal = byteTotal;
			_stepProcessed = stepProcessed;
			_stepTotal = stepTotal;
		}

		public RecoveryProgressStep Step
		{
			get
			{
				return _step;
			}
		}

		public RecoveryItemType ItemType
		{
			get
			{
				return _itemType;
			}
		}

		public long ByteProcessed
		{
			get
			{
				return _byteProcessed;
			}
		}
		
		public long ByteTotal
		{
			get
			{
				return _byteTotal;
			}
		}

		public int StepProcessed
		{
			get
			{
				return _stepProcessed;
			}
		}

		public int StepTotal
		{
			get
			{
				return _stepTotal;
			}
		}
	}
	#endregion

	#region RecoveryReport
	#region ErrorFile
	/// <summary>
	/// Error file info
	/// </summary>
	public class ErrorFile
	{
		private string _fileName;
		private string _errorMessage;

		public ErrorFile(string fileName, string errorMessage)
		{
			_fileName = fileName;
			_errorMessage = errorMessage;
		}

		/// <summary>
		/// Error file name
		/// </summary>
		public string FileName
		{
			get
			{
				return _fileName;
			}
		}

		/// <summary>
		/// Recovering error message for file
		/// </summary>
		public string ErrorMessage
		{
			get
			{
				return _errorMessage;
			}
		}
	}
	#endregion

	#region ErrorFileCollection
	/// <summary>
	/// Typed list of ErrorFile built on CollectionBase; the overrides below reject any other
	/// object.
	/// </summary>
	public class ErrorFileCollection : CollectionBase
	{
		public ErrorFile this[int index]
		{
			get
			{
				return (ErrorFile) List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		public int Add(ErrorFile value)
		{
			return List.Add(value);
		}

		public int IndexOf(ErrorFile value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, ErrorFile value)
		{
			List.Insert(index, value);
		}

		public void Remove(ErrorFile value)
		{
			List.Remove(value);
		}

		public bool Contains(ErrorFile value)
		{
			return List.Contains(value);
		}

		protected override void OnInsert(int index, object value)
		{
			// Compares the exact runtime type, so an instance of a class derived from ErrorFile is
			// rejected as well.
			if (value.GetType() != typeof(ErrorFile)) 
			{
				throw new ArgumentException("value must be of type ErrorFile.", "value");
			}
		}

		protected override void OnRemove(int index, object value)
		{
			if (value.GetType() != typeof(ErrorFile)) 
			{
				throw new ArgumentException("value must be of type ErrorFile.", "value");
			}
		}

		protected override void OnSet(int index, object oldValue, object newValue)
		{
			if (newValue.GetType() != typeof(ErrorFile)) 
			{
				throw new ArgumentException("newValue must be of type ErrorFile.", "newValue");
			}
		}

		/// <summary>
		/// Checked for every value that is added, inserted, set or removed through the underlying
		/// list.
		/// </summary>
		protected override void OnValidate(object value)
		{
			if (value.GetType() != typeof(ErrorFile)) 
			{
				throw new ArgumentException("value must be of type ErrorFile.");
			}
		}
	}
	#endregion

	#region RecoveryReport
	/// <summary>
	/// Результат выполнения востановления файлов
	/// </summary>
	public class RecoveryReport
	{
		private string _recoveryDirectory;
		private bool _pathInclude;
		private StringCollection _recoveryFiles;
		private ErrorFileCollection _errorFiles;
		/// <summary>
		/// Counts down from the total given to the constructor rather than counting entries in
		/// _errorFiles.
		/// </summary>
		private int _errorsCount;

		/// <summary>
		/// Результат выполнения востановления файлов
		/// </summary>
		/// <param name="recoveryDirectory">Директория, в которую был произведён рекавери</param>
		/// <param name="pathInclude">Сохранялись ет и пути файлов при рекавери</param>
		public RecoveryReport(string recoveryDirectory, bool pathInclude, int totalFilesToRecover)
		{
			_recoveryDirectory = recoveryDirectory;
			_pathInclude = pathInclude;
			_recoveryFiles = new StringCollection();
			_errorFiles = new ErrorFileCollection();
			// Every file starts out counted as an error until AddRecoveredFile is called for it.
			_errorsCount = totalFilesToRecover;
		}

		/// <summary>
		/// Количество файлов, которые были успешно востановлены
		/// </summary>
		public int SuccessfullyCount
		{
			get
			{
				return _recoveryFiles.Count;
			}
		}

		/// <summary>
		/// Количество файлов, которые не были успешно востановлены
		/// </summary>
		public int ErrorsCount
		{
			get
			{
				return _errorsCount;
			}
		}
	
		/// <summary>
		/// Директория, в которую был произведён рекавери
		/// </summary>
		public string RecoveryDirectory
		{
			get
			{
				return _recoveryDirectory;
			}
		}

		/// <summary>
		/// Сохранялись ет и пути файлов при рекавери
		/// </summary>
		public bool PathInclude
		{
			get
			{
				return _pathInclude;
			}
		}

		/// <summary>
		/// Список востановленных файлов
		/// </summary>
		public StringCollection RecoveryFiles
		{
			get
			{
				return _recoveryFiles;
			}
		}

		/// <summary>
		/// Список ошибочных файлов
		/// </summary>
		public ErrorFileCollection ErrorFiles
		{
			get
			{
				return _errorFiles;
			}
		}

		/// <summary>
		/// Добавляет новый файл в список успешно перекавереных
		/// </summary>
		/// <param name="fileName"></param>
		public void AddRecoveredFile(string fileName)
		{
			_recoveryFiles.Add(fileName);
			// Example: with a total of 10 and 7 recovered files, ErrorsCount is 3 however many
			// entries ErrorFiles holds.
			_errorsCount--;
		}

		/// <summary>
		/// Добавляет файл, который не был успешно перекавереный
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="errorMessage"></param>
		public void AddNotRecoveredFile(string fileName, string errorMessage)
		{
			// Only records the failure detail; ErrorsCount does not change here.
			_errorFiles.Add(new ErrorFile(fileName, errorMessage));
		}
	}
	#endregion
	#endregion
}
