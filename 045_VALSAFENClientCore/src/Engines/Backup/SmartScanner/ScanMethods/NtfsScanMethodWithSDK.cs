/*
 * Builds the volume's file tree by asking an external SDK service, over a local named pipe, to run
 * an NTFS scan job, and grafts each batch of folders and file names it returns under
 * session.Volume. The client signs in, runs the job with the session's inclusions, exclusions and
 * filters, then signs out. Unlike the scan, which runs only while IsScanCompleted is false, the
 * inclusion and exclusion marking runs on every call. Then a final walk skips folders whose access
 * control cannot be read and gives each checked file whose size can be read and matches the filter
 * to its extension's accumulator, deleting the rest from the tree.
 */
using System;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using Operations;
using System.Security.Principal;
using System.Diagnostics;
using VALSAFEN.SDK;
using VALSAFEN.Client.Core.Tools;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner.ScanMethods
{
    using SDK = global::VALSAFEN.SDK;
    using DataUnitPath = global::DorbeVex.Client.Library.Core.DataUnitPath;

    public class NtfsScanMethodWithSDK : ScanMethod
    {
        protected override void ScanImpl(VolumeScanSession session)
        {
            // The current operation is captured in a local so the onSuccess callback below can log
            // through it.
            var op = Operation.Current;

            if (!session.Volume.IsScanCompleted)
            {
                // The client is disposed when this block ends, whether or not sign-out is reached.
                using (var client = new SDK.NorvolorClient("net.pipe://localhost/ObraLioOnlineBackupService/sdk", true))
                {
                    var account = Global.Account;
                    client.Connect();
                    op.Operation("Connecting to SDK Service...", () => client.Connect());
                    // The Identity from the sign-in result is reused both in the job request and
                    // in the sign-out request.
                    var signInRequest = op.Operation("Signing in as: '{0}'".F(account.Login), () =>
                         client.SignIn(new SDK.Contracts.DataContracts.Requests.SignInRequest() { Credentials = CredentialsHelper.CreateWithOnlyPasswordOrAuthToken(account.Credentials) }));

                    var currentProcessName = Process.GetCurrentProcess().ProcessName;
                    // When the process name matches the service name (case-insensitive, invariant
                    // culture), a different name is sent to the SDK as CallingProcessName.
                    if (currentProcessName.CompareTo("obralio.service", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        currentProcessName = "sosuploadagent";
                    }

                    string currentUserName;
                    // The identity is disposed at once; only its Name is kept and sent as
                    // WindowsUser.
                    using (var identity = WindowsIdentity.GetCurrent())
                    {
                        currentUserName = identity.Name;
                    }

                    // Each event carries folders, each with a full path and a list of file names;
                    // the handler walks or creates the path under the volume and adds the files to
                    // the last folder.
                    Action<SDK.Contracts.DataContracts.Jobs.ScanNtfs.ScanNtfsVolumeJobSessionContract> onSuccess = jobSession =>
                    {
                        try
                        {
                            op.Debug("Accepted new scanning event with {0} folder(s)", jobSession.Folders.AnySafe() ? jobSession.Folders.Length : 0);
                            // After cancellation, events are ignored quietly instead of throwing,
                            // so the callback does not fail because of cancellation.
                            if (session.Cancel.IsCancellationRequested || !jobSession.Folders.AnySafe())
                            {
                                return;
                            }

                            foreach (var folder in jobSession.Folders)
                            {
                                var fullName = new DataUnitPath(folder.FolderPath);
                                var currentFolder = session.Volume as ContainerDataUnit;

                                // Walking starts at session.Volume, which stands for the first
                                // part of the path, so that part is skipped.
                                foreach (var partName in fullName.Subpathes.Skip(1))
                                {
                                    // Missing folders are created as BackupsetFolder and attached,
                                    // so a later event for the same path reuses the existing node.
                                    var du = (ContainerDataUnit)currentFolder[partName];
                                    if (du == null)
                                    {
                                        du = new BackupsetFolder(partName);
                                        currentFolder.Add(du);
                                    }
                                    currentFolder = du;
                                }

                                foreach (var name in folder.FileNames)
                                {
                                    currentFolder.Add(new BackupsetFile(name));
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions are logged and not rethrown, so they do not leave the
                            // callback.
                            op.Error(ex, ex.Message);
                        }
                    };

                    using (var runner = new SDK.Tools.Runners.ScanNtfsVolumeJobRunner((client as INorvolorClient), /*onJobExecutedInSameProcess*/null, /*onSuccess*/onSuccess, null, onSuccess))
                    {
                        var cts = session.Cancel;

                        // The job gets a 10-minute timeout and the session's cancellation token,
                        // and the session's filters are passed to the service in the request.
                        op.Operation(string.Format("Starting {0}...", runner.GetType()), () => runner.Run(new SDK.Contracts.DataContracts.Requests.ScanNtfsVolumeJobRequest()
                                                                                                            {
                                                                                                                Identity = signInRequest.Identity,
                                                                                                                CallingProcessName = currentProcessName,
                                                                                                                WindowsUser = currentUserName,
                                                                                                                VolumeName = session.Volume.Name,
                                                                                                                Exclusions = session.Exclusions.ToArray(),
                                                                                                                FilterExtension = session.FilterExtension.Extensions,
                                                                                                                FolderNamesToExclude = session.FolderNamesToExclude.Names.ToArray(),
                                                                                                                Inclusions = session.Inclusions.ToArray(),
                                                                                                            }, TimeSpan.FromMinutes(10), cts));
                    }

                    // Sign-out is reached only if sign-in and Run returned without throwing.
                    client.SignOut(new SDK.Contracts.DataContracts.Requests.SignOutRequest()
                    {
                        Identity = signInRequest.Identity
                    });
                }
            }

            // This runs even when the scan block was skipped, so the tree is re-marked on every
            // call.
            MarkIncludedAndExcluded(session);
            session.Volume.IsScanCompleted = true;

            op.Operation("Calculation size and accessibility of files on '" + session.Volume.Name + "'", () =>
            {
                session.Volume.Enumerate(
                            /*foldersHandler*/ folder =>
                            {
                                try
                                {
                                    // If reading the folder's access control throws, the handler
                                    // returns false for that folder. Returning true accepts it.
                                    Alphaleonis.Win32.Filesystem.Directory.GetAccessControl(folder.Path());

                                    return true;
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            },
                            /*filesHandler*/ file =>
                            {
                                if (session.Cancel.IsCancellationRequested)
                                {
                                    throw new TerminateScanningException();
                                }

                                bool falseVal = false;
                                // Only files whose IsChecked equals false are skipped here.
                                if (falseVal.Equals(file.IsChecked)) return;

                                SmartScannerAccumulator acc;
                                long size;
                                if (!this.AccumulatorsByExtension.TryGetValue(file.Extension, out acc))
                                {
                                    return;
                                };

                                if (!acc.Enabled)
                                {
                                    return;
                                };

                                // The size is read from the file itself at this point; if it
                                // cannot be read, the file is deleted from the tree just like a
                                // file that fails the size filter.
                                if (file.TryGetSize(out size) && acc.FilterFileSize.IsMatch((ulong)size))
                                {
                                    acc.Add(file);
                                }
                                else
                                {
                                    file.Delete();
                                }
                            });

            });
        }

        /// <summary>
        /// Inclusions are marked before exclusions are deleted, so a path in both lists ends up
        /// removed; paths not found are ignored.
        /// </summary>
        private void MarkIncludedAndExcluded(VolumeScanSession session)
        {
            using (this.Operation(0, "MarkIncludedAndExcluded"))
            {
                // отмечаем все файлы и папки, которые попадают в круг включения или явные включения
                foreach (var inc in session.Inclusions)
                {
                    DataUnit duInc = session.Volume.Find(inc);
                    if (duInc != null)
                    {
                        duInc.IsChecked = true;
                    }
                }

                // удаляем все файлы и папки которые попадают под явные исключения
                foreach (string excl in session.Exclusions)
                {
                    DataUnit duExcl = session.Volume.Find(excl);
                    if (duExcl != null)
                    {
                        duExcl.Delete();
                    }
                }
            }
        }
    }
}
