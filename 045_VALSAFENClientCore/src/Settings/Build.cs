/*
 * Sets up a build's branding and declares the capabilities each concrete build must supply.
 * Initialize either installs web-based rebranding for the given entity or, for non-rebrandable
 * builds, deletes any leftover rebranded icon file.
 */
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Settings.Rebranding;
using Operations.Logger;
using DorbeVex.ObraLio.Contracts;
using System;
using Operations;
using static Operations.OperationExt;

namespace VALSAFEN.Client.Core.Settings
{
    public abstract class Build : Logged
    {
        public void Initialize(string entityName)
        {
            using (var operation = this.Operation())
            {
                // A subclass supplies this flag, so the branch taken depends on the concrete
                // build.
                if (IsRebrandable)
                {
                    try
                    {
                        Rebrand(entityName);
                    }
                    catch (Exception ex)
                    {
                        operation.Error(ex);
                        // A rebranding failure is logged and then rethrown, so the caller of
                        // Initialize still sees it.
                        throw;
                    }
                }
                else
                {
                    try
                    {
                        // Remove Rebranded icon
                        if (File.Exists(Global.RebrandingHolder.ApplicationRebrandedIconPath))
                        {
                            File.Delete(Global.RebrandingHolder.ApplicationRebrandedIconPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failing to delete the icon is only logged, so Initialize returns
                        // normally on this branch.
                        operation.Error(ex, "Error removing rebranded icon");
                    }
                }
            }
        }
        private void Rebrand(string entityName)
        {
            using (this.Operation())
            {
                var rebrandedWebSite = new WebRebranding(ApplicationSettings.UrlRebranding, ApplicationSettings.CommonApplicationDataFolder, entityName);
                // The rebranding is stored on the global holder, where other code reads it after
                // Initialize.
                Global.RebrandingHolder.SetRebranding(rebrandedWebSite);
            }
        }
        public abstract string WizardHomeAppCaption(Account account = null);
        public abstract bool CanDelay { get; }
        public abstract bool CanUpgrade { get; }
        public abstract bool AuthorizedToRun { get; }

        public abstract string GetAccountExpiredLink(Credentials credentials);
        public abstract DorbeVex.ObraLio.Contracts.BackupType AvailableBackupTypes { get; }

        /// <summary>
        /// This flag decides whether Initialize rebrands or removes the rebranded icon.
        /// </summary>
        public abstract bool IsRebrandable { get; }
    }
}
