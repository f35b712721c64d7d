/*
 * Recovers one backed-up file by running a version processor for each version it has to restore.
 * Recover picks the start version from the recovery context, gets that version's recovery data
 * from the shared cache, and hands both to the processor built by GetFileVersionProcessor. In
 * all-versions mode it walks the version list to the end. Otherwise it restores the current
 * version, moves to the next listed version only when a version is malformed, and warns when the
 * restored version is not the one selected. Errors other than cancellation are reported to the
 * batch processor and rethrown.
 */
using System;
using System.Linq;
using System.Threading;
using Operations;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Contracts.BackupServer.RDSS;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using DorbeVex.Client.Library.Core.Recovery.Exceptions;
using DorbeVex.Common;
using ILog = Operations.Logger.ILog;

namespace DorbeVex.Client.Library.Core.Recovery
{
    public class RecoveryFileProcessor : Logged
    {
        private readonly DataUnit dataUnit;
        private readonly IRecoveryWebFileBatchProcessor recoveryProcessor;
        private readonly RecoveryWebDataCache cache;

        public RecoveryFileProcessor(
            DataUnit dataUnit, IRecoveryWebFileBatchProcessor recoveryProcessor, RecoveryWebDataCache cache)
        {
            this.recoveryProcessor = Guard.AgainstNull(recoveryProcessor, "recoveryProcessor");
            this.dataUnit = Guard.AgainstNull(dataUnit, "dataUnit");
            this.cache = Guard.AgainstNull(cache, "cache");
        }

        public IRecoveryContext Context
        {
            get { return this.RecoveryProcessor.RecoverySession.RecoveryContext; }
        }

        public CancellationToken Cancellation
        {
            get { return this.RecoveryProcessor.RecoverySession.Cancellation; }
        }

        public DataUnit DataUnit
        {
            get { return this.dataUnit; }
        }

        public IRecoveryWebFileBatchProcessor RecoveryProcessor
        {
            get { return this.recoveryProcessor; }
        }

        public RecoveryWebDataCache Cache
        {
            get { return this.cache; }
        }

        protected string FileName
        {
            get { return this.DataUnit.Name; }
        }

        /// <summary>
        /// idx is version's position in Versions(). It starts at 0 in all-versions mode and is
        /// otherwise the current version's index: the list [A, B, C] with current B gives idx 1. If
        /// the current version is not in the list, idx equals the list length, so a malformed
        /// current version is rethrown instead of skipped.
        /// </summary>
        public void Recover()
        {
            ILog log = Operation.Current ?? Log;

            var recoverAllVersion = this.Context.RecoverAllVersion;

            var allVersions = this.DataUnit.Versions();
            int idx = 0;

            DataUnitVersion version;
            if (recoverAllVersion)
            {
                version = allVersions.First();
            }
            else
            {
                version = this.DataUnit.CurrentVersion;
                foreach (var dataUnitVersion in allVersions)
                {
                    if (dataUnitVersion.FileIDAndDeltaID == version.FileIDAndDeltaID)
                    {
                        break;
                    }
                    idx++;
                }
            }

            var orignalVersion = version;

            try
            {
                this.Cancellation.ThrowIfCancellationRequested();

                while (true)
                {
                    // Fetched inside the loop, so after a cache Reset for a server change the
                    // retry loads fresh data for the same version.
                    var recovery = this.Cache.Get(version.FileIDAndDeltaID);

                    this.Cancellation.ThrowIfCancellationRequested();
                    try
                    {
                        string versionStr = version.ToString();
                        if (this.Context.RecoverAllVersion)
                        {
                            // Map key plus version text keeps each version's size entry separate
                            // in all-versions mode.
                            this.RecoveryProcessor.UpdateDynamicTotalInfo(recovery.CreateMapKey() + versionStr, version.Size);
                        }

                        // True only for the first listed version, and passed on as
                        // isLatestVersion.
                        bool logInfo = idx == 0;
                        var rdssClient = this.GetFileVersionProcessor(version, logInfo, recovery);
                        rdssClient.Recover();

                        if (this.RecoveryProcessor.IsStop())
                        {
                            break;
                        }

                        if (recoverAllVersion)
                        {
                            if (idx >= allVersions.Length - 1) break;
                            version = allVersions[++idx];
                        }
                        else
                        {
                            // The version only differs here after a malformed-version fallback, so
                            // the warning names the version actually restored.
                            if (orignalVersion.FileIDAndDeltaID != version.FileIDAndDeltaID)
                            {
                                this.RecoveryProcessor.OnWarning(
                                string.Format(Resources.RecoveryProcessor_RecoverBatch_Could_not_recover_selected_version__Recovered_older_version_instead____0___,
                                    recovery.FileName + GlobalConstants.Underscore + versionStr),
                                recovery.VSystemName,
                                recovery.FileName);
                            }
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // In a cancelled session any error becomes an OperationCanceledException,
                        // which the outer handler rethrows without reporting a file error.
                        this.Cancellation.ThrowIfCancellationRequested();
                        switch (ex)
                        {
                            case FileRecoveryFailedException _:
                                // In all-versions mode a failed version is reported and the next
                                // version is tried. A failed last version is rethrown.
                                if (!recoverAllVersion) throw;
                                if (idx >= allVersions.Length - 1) throw;
                                this.RecoveryProcessor.OnFileError(ex, recovery?.VSystemName, this.DataUnit.Path(), version.Size);
                                version = allVersions[++idx];
                                break;

                            // Clears the cache and loops again with the same version and idx.
                            case Exception _ when ex.GetBaseException() is RecoveryServerChangedException:
                            case RecoveryServerChangedException _:
                                this.Cache.Reset();
                                break;

                            // In both modes a malformed version is skipped while a later version
                            // exists; the last one is rethrown.
                            case FileVersionIsMalformedException _:
                                log.Error(ex); // just log
                                if (idx < allVersions.Length - 1)
                                {
                                    this.RecoveryProcessor.OnFileError(ex, recovery?.VSystemName, this.DataUnit.Path(), version.Size);
                                    version = allVersions[++idx];
                                    break;
                                }
                                else
                                {
                                    throw;
                                }

                            default:
                                throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged here. Cancellation goes up unreported; other errors are
                // reported with the unit's root path and full size, then rethrown so the caller
                // still sees the failure.
                log.Error(ex, this.DataUnit.Path());
                if (ex is OperationCanceledException) throw;

                this.RecoveryProcessor.OnFileError(ex, this.DataUnit.RootRoot()?.Path(), this.DataUnit.Path(), this.DataUnit.Size);

                throw;
            }
        }

        /// <summary>
        /// Virtual, so a subclass can supply a different version processor; each call builds a new
        /// one.
        /// </summary>
        protected virtual RecoveryFileVersionProcessor GetFileVersionProcessor(
            DataUnitVersion version, bool isLatestVersion, VALSAFEN.Contracts.BackupServer.RDSS.Recovery recoveryData)
        {
            return new RecoveryFileVersionProcessor(
                version, this.FileName, isLatestVersion, recoveryData, this.RecoveryProcessor);
        }
    }
}
