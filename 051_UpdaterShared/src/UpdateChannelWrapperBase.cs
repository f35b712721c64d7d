/*
 * Base class for per-product update wrappers. FindUpdate and CheckAndStartUpdateProcess first
 * update the updater itself, then get a fresh engine from the factory. They pass it the client
 * version, the installed product version and the build type, and dispose the engine afterwards,
 * which removes its temporary updater copy. Engine events are forwarded to this wrapper's events.
 * IsInstallationStarted is true only while an install call is running, and CheckInstalledVersion
 * reads it.
 */
using Operations;
using Operations.Logger;

using VALSAFEN.SharedContext.Logging;

using System;
using System.Threading;

namespace Updater.Shared
{
    public abstract class UpdateChannelWrapperBase : Logged, IDisposable
    {
        public abstract Uri BaseUri { get; }

        public abstract string ProductName { get; }

        public bool IsInstallationStarted { get; private set; }

        public abstract Version GetInstalledProductVersion();

        protected abstract string BuildType { get; }

        protected IUpdateChannelEngine GetUpdateChannel()
        {
            return UpdateChannelEngineFactory.GetUpdateEngine(BaseUri, this.ProductName);
        }

        /// <summary>
        /// The "Updater" check stops recursion: UpdaterUpdateChannelWrapper has that product name,
        /// so updating it does not start yet another updater update.
        /// </summary>
        void UpdateUpdater(string accountName, int entityId)
        {
            if (ProductName == "Updater")
            {
                return;
            }

            using (var updaterUpdateChannelWrapper = new UpdaterUpdateChannelWrapper())
            {
                // No target version is given and there is no cancellation, so updating the updater
                // cannot be cancelled through the caller's token.
                updaterUpdateChannelWrapper.CheckAndStartUpdateProcess(accountName, entityId, null, CancellationToken.None);
            }
        }

        public virtual Version GetClientVersion()
        {
            // GetType() resolves to the concrete subclass, so this is the version of the assembly
            // that declares it.
            return GetType().Assembly.GetName().Version;
        }

        public Version FindUpdate(string accountName, int entityId, UpdateTypes? updateType)
        {
            try
            {
                UpdateUpdater(accountName, entityId);
                // Progress goes 0 then 100, both indeterminate. The finally block sends the 100
                // even when the update check throws.
                RaiseProgress(0, UpdaterStages.CheckingVersion, true);
                using (this.Operation())
                using (var updateChannel = GetUpdateChannel())
                {
                    return updateChannel.FindUpdate(GetClientVersion(), GetInstalledProductVersion(), accountName, entityId, BuildType,
                        updateType);
                }
            }
            finally
            {
                RaiseProgress(100, UpdaterStages.CheckingVersion, true);
            }
        }

        public event EventHandler UpdateCompleted;

        public event EventHandler<UpdateProgressEventArgs> UpdateProgress;

        public virtual void CheckAndStartUpdateProcess(string accountName, int entityId, Version targetVersion, CancellationToken cancel)
        {
            try
            {
                UpdateUpdater(accountName, entityId);
                // The flag is set before the engine is created, so during the factory's copy
                // retries, which can last up to ten minutes, CheckInstalledVersion already reports
                // InstallationStarted.
                this.IsInstallationStarted = true;
                using (this.Operation())
                using (var updateChannel = GetUpdateChannel())
                {
                    // Forwarded events keep the engine as sender, not this wrapper. Disposing the
                    // engine ends these subscriptions along with it.
                    updateChannel.UpdateCompleted += (sender, e) => this.UpdateCompleted?.Invoke(sender, e);
                    updateChannel.UpdateProgress += (sender, e) => this.UpdateProgress?.Invoke(sender, e);

                    updateChannel.CheckAndStartUpdateProcess(GetClientVersion(), GetInstalledProductVersion(), accountName, entityId, BuildType, targetVersion,
                        cancel);
                }
            }
            finally
            {
                // Reset in finally so a failed or cancelled install does not leave the wrapper
                // reporting InstallationStarted.
                IsInstallationStarted = false;
            }
        }

        public enum VersionCheckResults
        {
            NotInstalled,
            ActualVersionInstalled,
            HasUpdate,
            InstallationStarted
        }

        /// <summary>
        /// The checks run in order: an install in progress, then a missing installed version, then
        /// a remote check. If FindUpdate throws, the error is logged and the result is
        /// ActualVersionInstalled.
        /// </summary>
        public virtual VersionCheckResults CheckInstalledVersion(string accountName, int entityId, UpdateTypes? updateType)
        {
            using (var operation = this.Operation("CheckInstalledVersion for " + ProductName, 0, ReportLogModes.Log | ReportLogModes.File, LogLevel.All))
            {
                if (IsInstallationStarted)
                {
                    return VersionCheckResults.InstallationStarted;
                }

                if (GetInstalledProductVersion() == null)
                {
                    return VersionCheckResults.NotInstalled;
                }

                try
                {
                    if (this.FindUpdate(accountName, entityId, updateType) != null)
                    {
                        return VersionCheckResults.HasUpdate;
                    }
                }
                catch (Exception e)
                {
                    operation.Error(e);
                }

                return VersionCheckResults.ActualVersionInstalled;
            }
        }

        public abstract void PrepareForUpdate();

        protected void RaiseProgress(int progress, UpdaterStages currentStage, bool isIndeterminate = false)
        {
            this.UpdateProgress?.Invoke(this, new UpdateProgressEventArgs(progress, currentStage, isIndeterminate));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clearing the events drops every subscriber, so handlers attached by callers do not keep
        /// them alive through this wrapper.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UpdateCompleted = null;
                UpdateProgress = null;
            }
        }
    }
}
