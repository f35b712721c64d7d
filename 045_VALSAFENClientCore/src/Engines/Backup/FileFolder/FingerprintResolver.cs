/*
 * Computes each unit's fingerprint through the session's calculator and turns every failure into
 * an outcome instead of an exception. The result is null whenever no fingerprint is stored. In
 * that case the unit has been listed in LockedUnits or NoAccessUnits, reported as FileFailed on
 * the session bus, skipped in the cloud, or caught by the infection scan, which runs after hashing
 * and before the fingerprint is assigned. FileErrorHandlerOnFileError applies the same access
 * rules to FileErrorHandler's FileError event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using Alphaleonis.Win32.Filesystem;
using Operations;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.ExternalLibrary;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SDK.Contracts;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.Common;
using Resources = VALSAFEN.Client.Core.Properties.Resources;
using BuildSettings = VALSAFEN.Client.Core.Settings.BuildSettings;
namespace VALSAFEN.Client.Core.Engines.Backup.FileFolder
{
    public class FingerprintResolver : Logged
    {
        /// <summary>
        /// When true, the always-locked extension list is ignored and those files are hashed
        /// normally.
        /// </summary>
        public bool IsViaVss { get; set; }

        private readonly ConcurrentDictionary<string, DataUnit> _noAccessUnits = new ConcurrentDictionary<string, DataUnit>();
        /// <summary>
        /// Each read returns a new dictionary, so units added later are not visible through a copy
        /// already taken. Keys are unit paths.
        /// </summary>
        public IReadOnlyDictionary<string, DataUnit> NoAccessUnits => this._noAccessUnits.ToDictionary(item => item.Key, item => item.Value);

        private readonly List<DataUnit> _lockedUnits = new List<DataUnit>();
        /// <summary>
        /// A read-only view over the live list, so it reflects units added after it was obtained.
        /// </summary>
        public IReadOnlyCollection<DataUnit> LockedUnits => this._lockedUnits.AsReadOnly();

        private readonly ExternalLibraryManager _externalLib;
        private readonly ICrossHostContext _crossHostContext;

        private readonly MidaBexFileFilter _midaBexTmpFilter = new MidaBexFileFilter();

        private readonly HashSet<string> _alwaysProcessAsLockedExtensions;

        public FingerprintResolver(ICrossHostContext crossHostContext, ExternalLibraryManager externalLib, IReadOnlyCollection<string> alwaysProcessAsLockedExtensions)
        {
            this._externalLib = externalLib;
            this._crossHostContext = Guard.AgainstNull(crossHostContext, "crossHostContext");
            // Each entry gets exactly one leading dot and is matched without regard to case, so
            // "pst", ".pst" and "..pst" all become ".pst". A null list gives an empty set.
            this._alwaysProcessAsLockedExtensions = alwaysProcessAsLockedExtensions == null ? new HashSet<string>() : new HashSet<string>(alwaysProcessAsLockedExtensions.Select(item => "." + item.TrimStart('.')).Distinct(), StringComparer.OrdinalIgnoreCase);
        }

        public Fingerprint CalcFingerprint(DataUnit dataUnit, ICloud cloud)
        {
            var session = cloud.Session;

            // A listed extension is queued as locked without the file ever being opened.
            if (!this.IsViaVss && this._alwaysProcessAsLockedExtensions.Contains(dataUnit.Extension))
            {
                this._lockedUnits.Add(dataUnit);
                Operation.Current?.Warn("[{0}] will be processed as locked due to 'AlwaysProcessAsLockedExtensions' configuration parameter", dataUnit.Path());
                return null;
            }

            try
            {
                // The fingerprint is assigned to the unit only after the infection check passes,
                // so an infected unit keeps whatever Fingerprint it had.
                var md5 = session.FingerprintCalculator.Compute(dataUnit);
                if (IsFileInfected(dataUnit, session))
                {
                    return null;
                }

                dataUnit.Fingerprint = md5;
                return md5;
            }
            catch (System.UnauthorizedAccessException e)
            {
                // An inaccessible system reparse point is skipped with only a warning. Any other
                // unit is recorded by path (TryAdd keeps the first entry for a repeated path),
                // reported and logged.
                if (HandleUnauthorizedAccessException(dataUnit, e))
                {
                    return null;
                }

                this._noAccessUnits.TryAdd(dataUnit.Path(), dataUnit);
                session.Bus.Event<FileFailed>().Raise(FileArgs.FromUnit(dataUnit, e.Message));
                Operation.Current?.Error(e, e.Message);
                return null;
            }
            catch (System.IO.IOException e)
            {
                // HandleFileIsLockedException returns true on every path, so a locked-file
                // IOException never reaches the generic failure report below.
                if (e.FileIsLocked() && this.HandleFileIsLockedException(dataUnit, cloud, e, session))
                {
                    return null;
                }

                session.Bus.Event<FileFailed>().Raise(Args.FileFailed(dataUnit, e.Message));
                Operation.Current?.Error(e, e.Message);
                return null;
            }
            catch (LockedFileBackupNotSupportedException e)
            {
                // This case is reported and skipped in the cloud but not logged as an error.
                session.Bus.Event<FileFailed>().Raise(Args.FileFailed(dataUnit, e.Message));
                cloud.Skip(dataUnit);
                return null;
            }
            catch (Exception e)
            {
                session.Bus.Event<FileFailed>().Raise(Args.FileFailed(dataUnit, e.Message));
                Operation.Current?.Error(e, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Reacts only to UnauthorizedAccessException, or an IOException whose HResult equals 5;
        /// every other error is left for FileErrorHandler to escalate.
        /// </summary>
        public void FileErrorHandlerOnFileError(object sender, FileErrorArgs args)
        {
            if (args.Exception is UnauthorizedAccessException || (args.Exception as System.IO.IOException)?.HResult == 5)
            {
                try
                {
                    // The long-path prefix is stripped before reading attributes, and the
                    // Directory flag decides whether a folder or a file unit is built.
                    var fullName = Path.IsLongPath(args.Path) ? Path.GetRegularPath(args.Path) : args.Path;
                    var attributes = File.GetAttributes(fullName);
                    var unit = attributes.HasFlag(System.IO.FileAttributes.Directory)
                        ? (DataUnit)new BackupsetFolder(fullName) : new BackupsetFile(fullName);

                    if (HandleUnauthorizedAccessException(unit, args.Exception))
                    {
                        // Marking the error handled stops FileErrorHandler from raising
                        // UnhandledFileError or a bus FileFailed event for this path.
                        args.ErrorHandled = true;
                        return;
                    }

                    _noAccessUnits.TryAdd(unit.Path(), unit);
                    args.ErrorHandled = false;
                }
                catch (Exception e)
                {
                    // If the attributes cannot be read, ErrorHandled keeps its value and
                    // FileErrorHandler escalates as usual.
                    Operation.Current?.Error(e, "Can't add file with no access to noAccessUnits");
                }
            }
        }

        public bool HandleFileIsLockedException(DataUnit dataUnit, ICloud cloud, System.IO.IOException exception, IBackupSession session)
        {
            // Imagestream backups that are not reuploads cannot queue locked files without VSS;
            // with VSS only MidaBex temp files are refused.
            if (!(session is ReuploadBackupSession) && session.BackupType.HasAll(BackupType.ForImagestream))
            {
                // With VSS enabled for imagestreams, only MidaBex temp files are refused; other
                // locked files fall through and are queued.
                if (ApplicationSettings.EnableVssForImageStream)
                {
                    if (_midaBexTmpFilter.IsMidaBexTemp(dataUnit))
                    {
                        session.Bus.Event<FileFailed>().Raise(Args.FileFailed(dataUnit, "Advanced folder backup for Midabex temporary files is not available."));
                        cloud.Skip(dataUnit);
                        return true;
                    }
                }
                else
                {
                    var msg = Resources.LockedFileBackupNotSupportedException_ForImagestream_Locked_files_backup_for_Advanced_Folder_Backup_is_not_supported_;
                    session.Bus.Event<FileFailed>().Raise(Args.FileFailed(dataUnit, msg));
                    cloud.Skip(dataUnit);
                    return true;
                }
            }

            // Every case that was not refused above ends here, so a locked file is always treated
            // as handled by the caller.
            this._lockedUnits.Add(dataUnit);
            Operation.Current?.Warn("[{0}] is locked - {1}", dataUnit.Path(), exception.Message);
            return true;
        }

        bool IsFileInfected(DataUnit dataUnit, IBackupSession session)
        {
            // Reuploads are never scanned.
            if (dataUnit.BackupOption.HasFlag(BackupOption.IsReupload))
            {
                return false;
            }

            // When an external library is present, its verdict is final and the SDK route below is
            // not consulted.
            if (this._externalLib != null)
            {
                var scanRes = this._externalLib.ScanFile(dataUnit.Path());
                var evtmsg = string.Format(Resources.FileBackupPerformer_CalcFingerprints_The_file_is_infected_with_num_evtmsg, scanRes.InfectionName);
                if (scanRes.Infected)
                {
                    Log.Error("file '{0}' - '{1}'", dataUnit.Path(), evtmsg);
                    session.Bus.Event<FileFailed>().Raise(Args.FileFailed(dataUnit, evtmsg));
                    return true;
                }

                return false;
            }

            // The SDK route runs only when a build flag or a forced SDK setting allows it and the
            // session has scanning enabled.
            if (BuildSettings.CheckIfFileInfectedThroughSDK || SdkSettings.I.ForceIsFileInfectedRequest)
            {
                var canRunIsFileInfected = session.IsScanForInfectionEnabled;
                if (canRunIsFileInfected)
                {
                    // Takes the first callback response with a non-null value; if there is none,
                    // the default pair yields a null response.
                    var isFileInfectedResponse = this._crossHostContext.SdkCallbackManager
                        .SendCallbacks(c => c.IsFileInfected(dataUnit.Path()), session.Account.Login)
                        .FirstOrDefault(item => item.Value != null).Value;
                    var evtmsg = string.Empty;
                    // A missing scanner response is reported as a failure and returns true, so the
                    // file gets no fingerprint even though it was never found infected.
                    if (isFileInfectedResponse == null)
                    {
                        evtmsg = Resources.FileBackupPerformer_CalcFingerprints_Infection_scanner_was_not_found;
                    }
                    else if (isFileInfectedResponse.Infected)
                    {
                        evtmsg = string.Format(Resources.FileBackupPerformer_CalcFingerprints_The_file_is_infected_with_num_evtmsg,
                            isFileInfectedResponse.InfectionName);
                    }

                    // Only a response that was received and reports no infection leaves the
                    // message empty and lets the file through.
                    if (string.IsNullOrEmpty(evtmsg)) return false;

                    Operation.Current?.Error("file '{0}' - '{1}'", dataUnit.Path(), evtmsg);
                    session.Bus.Event<FileFailed>().Raise(Args.FileFailed(dataUnit, evtmsg));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the attributes carry both the ReparsePoint and the System flags.
        /// Attributes come from a TerminalDataUnit when available, otherwise from the file on disk.
        /// Any exception while reading them is logged and counts as not handled.
        /// </summary>
        bool HandleUnauthorizedAccessException(DataUnit unit, Exception exception)
        {
            try
            {
                System.IO.FileAttributes attributes;
                if (unit is TerminalDataUnit terminalUnit)
                {
                    attributes = terminalUnit.FileAttributes;
                }
                else
                {
                    attributes = new System.IO.FileInfo(unit.Path()).Attributes;
                }

                var isReparsePoint = attributes.HasFlag(System.IO.FileAttributes.ReparsePoint);
                var isSystem = attributes.HasFlag(System.IO.FileAttributes.System);

                if (isReparsePoint && isSystem)
                {
                    Operation.Current?.Warn(exception, $"Skipping inaccessible system reparse point: {exception.Message}");
                    return true;
                }
            }
            catch (Exception e)
            {
                Operation.Current?.Error(e, "Unable to HandleUnauthorizedAccessException for file: {0}", unit.Path());
            }

            return false;
        }
    }
}
