/*
 * Scans an NTFS volume while impersonating the requested Windows user, then reports the file names
 * found in folders that fall under the request's inclusions, one page at a time. ExecuteInternal
 * works in two phases that share one VolumeScanSession. First a full scan fills the session. Then
 * the scanned volume is walked and folder contracts are gathered into a page. A full page is
 * published through Session.Folders followed by OnProgress. The last, partial page is left in
 * Session.Folders when the walk ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.ScanNtfs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using DorbeVex.Client.Library.Core.Impersonation;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner.ScanMethods;
using VALSAFEN.Client.Core.Engines.Domain;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.Events.EventBus;
using Operations;

namespace VALSAFEN.Client.Core.SDK.Jobs.Implementations
{
    public class ScanNtfsVolumeJob : Job<ScanNtfsVolumeJobSessionContract, ScanNtfsVolumeJobRequest, JobEventsContract>
    {
        /// <summary>
        /// Returning false means no incoming request is ever treated as a duplicate of this job,
        /// whatever its volume or account.
        /// </summary>
        public override bool IsSameRequest(RunJobRequest otherRequest, Account otherAccount)
        {
            return false;
        }

        public ScanNtfsVolumeJob(ScanNtfsVolumeJobRequest jobRequest, Account account,
            CallbackManager callbackManager, IEventBus eventBus)
            : base(jobRequest, account, callbackManager, eventBus)
        {
        }

        protected override void ExecuteInternal()
        {
            // The impersonation scope opens inside the operation scope, so both the scan and the
            // sending run as Request.WindowsUser, and the user context ends before the operation
            // closes.
            using (var operation = this.Operation($@"Scan NTFS on Volume {Request.VolumeName}"))
            using (WindowsUserContext.GetMultipleImpersonationContext(Request.WindowsUser, Request.CallingProcessName))
            {
                var page = new List<NtfsFolderContract>();
                // Counts names across all folders since the last flush, not per folder.
                int currentPageFiles = 0;
                var session = new VolumeScanSession(Request, this.CancelationToken);
                

                operation.Operation("Scanning NTFS...", () =>
                {
                    using (var scanner = new NtfsScanner())
                        scanner.Scan(session);
                });

                // Checked between the two phases, so a cancel during the scan stops the job before
                // any page is published.
                this.CancelationToken.ThrowIfCancellationRequested();

                operation.Operation("Sending data...", () =>
                {
                    session.Volume.Enumerate(folder =>
                    {
                        this.CancelationToken.ThrowIfCancellationRequested();
                        
                        // Drops a trailing separator so prefix tests compare, for example,
                        // C:\Data\ as C:\Data; a root such as C:\ becomes C:.
                        string currentFolderPath = folder.Path().TrimEnd(Convert.ToChar(Path.DirectorySeparatorChar));

                        var folderContract = new NtfsFolderContract()
                        {
                            FolderPath = currentFolderPath
                        };

                        // This is a plain case-insensitive string prefix test. Folders outside
                        // every inclusion send nothing.
                        if (session.Inclusions.Any(item =>
                            currentFolderPath.StartsWith(item, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            var names = new List<string>();

                            foreach (var child in folder.Children().OfType<TerminalDataUnit>())
                            {
                                // A folder joins the page only when its first file arrives, so
                                // folders without TerminalDataUnit children are never sent. After
                                // a flush, the same contract object is added to the new page when
                                // the folder's next file arrives.
                                if (!names.Any())
                                {
                                    page.Add(folderContract);
                                }

                                names.Add(child.Name);

                                // The test sees the count before the increment. Counts 0 through
                                // 9999 pass, and the flush fires on the 10,001st name since the
                                // last reset.
                                if (currentPageFiles++ >= 10000)
                                {
                                    folderContract.FileNames = names.ToArray();
                                    names.Clear();
                                    currentPageFiles = 0;

                                    // ToArray copies the list, so clearing the page afterwards
                                    // does not empty the array that OnProgress publishes.
                                    Session.Folders = page.ToArray();
                                    this.OnProgress();
                                    page.Clear();
                                }
                            }

                            folderContract.FileNames = names.ToArray();
                        }

                        return true;
                    });
                    
                    this.CancelationToken.ThrowIfCancellationRequested();
                    // The remaining partial page, possibly empty, is assigned without an
                    // OnProgress call here.
                    Session.Folders = page.ToArray();
                });
            }
        }
    }
}
