/*
 * Scans an NTFS volume under an impersonated Windows user and reports the folders whose paths fall
 * under the request's inclusion prefixes, with the names of their files. The fast scan fills a
 * VolumeScanSession; the volume tree is then walked, and results are pushed to the session in
 * batches through OnProgress, with the rest set at the end. Cancellation is checked after the scan
 * and before every folder.
 */
using System.Collections.Generic;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.ScanNtfs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Core.SmartScanner.ScanMethods;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.ObraLio.Jobs.Implementations
{
	public class ScanNtfsVolumeJob : Job<ScanNtfsVolumeJobSessionContract, ScanNtfsVolumeJobRequest, JobEventsContract>
	{
		public ScanNtfsVolumeJob(ScanNtfsVolumeJobRequest jobRequest, Account account, SDK.CallbackManager callbackManager, VALSAFEN.Client.Core.Events.EventBus.IEventBus eventBus) :
			base(jobRequest, account, callbackManager, eventBus)
		{
		}

		protected override void ExecuteInternal()
		{
			using (var operation = this.Operation($"ScanNtfsVolumeJob(VolumeName={Request.VolumeName})"))
			using (WindowsUserContext.GetMultipleImpersonationContext(Request.WindowsUser, Request.CallingProcessName))
			{
				var folders = new List<NtfsFolderContract>();
				int foundFoldersCounter = 0;

				VolumeScanSession session = new VolumeScanSession(Request, CancelationToken);
				operation.Operation(@"NTFS fast scan", () =>
				{
					using (var scanner = new NtfsScanner())
					{
						scanner.Scan(session);
					}
				});
				
				CancelationToken.ThrowIfCancellationRequested();

				operation.Operation(@"Rebuliding folders and files list", () =>
				{
					session.Volume.Enumerate(_ =>
					{
						CancelationToken.ThrowIfCancellationRequested();
						
						// The trailing separator is trimmed so prefix tests and reported paths
						// share one form.
						var folder = _.Path().TrimEnd(Path.DirectorySeparatorChar);
						var folderContract = new NtfsFolderContract {FolderPath = folder};
						// A folder is kept when its path starts with any inclusion prefix,
						// compared without case; this is a plain string prefix test.
						if (session.Inclusions.Any(_prefix => folder.StartsWith(_prefix, System.StringComparison.InvariantCultureIgnoreCase)))
						{ 
							var filesInFolder = new List<string>();
							foreach (var term in _.Children(false).OfType<TerminalDataUnit>())
							{
								// A folder is added at its first file, so folders with no terminal
								// children are never reported. After a batch flush the list is
								// empty again, so the same contract object is added once more.
								if(!filesInFolder.AnySafe())
									folders.Add(folderContract);
								filesInFolder.Add(term.Name);
								// The counter counts files across all folders, not folders; the
								// post-increment check flushes on the 10001st file since the last
								// reset.
								if (foundFoldersCounter++ >= 10000)
								{
									folderContract.FileNames = filesInFolder.ToArray();
									filesInFolder.Clear();
									foundFoldersCounter = 0;																		
									Session.Folders = folders.ToArray();
									OnProgress();
									folders.Clear();
								}
							}

							// The folder's names are set to the files gathered since its last
							// flush.
							folderContract.FileNames = filesInFolder.ToArray();
						}

						return true;
					});

					CancelationToken.ThrowIfCancellationRequested();

					Session.Folders = folders.ToArray();
				});
			}
		}

		/// <summary>
		/// Returns false for every request, so another scan request is never treated as the same
		/// job.
		/// </summary>
		public override bool IsSameRequest(RunJobRequest otherRequest, Account otherAccount)
		{
			return false;//ScanVolumeJob is not exclusive
		}
	}
}
