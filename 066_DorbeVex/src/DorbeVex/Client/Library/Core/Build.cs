/*
 * Abstract base for a client build. Subclasses supply the wizard builder and container, the about
 * form, the home page, capability flags, the available backup types and the account-expired link.
 * The base supplies a default presenter loader, wizard context and button texts. Initialize is the
 * shared startup step: a rebrandable build creates a WebRebranding from the rebranding URL and
 * applies it, and a non-rebrandable one deletes any rebranded icon file. InitializeCore then runs
 * so subclasses can add their own setup.
 */
using System;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.SharedContext.Logging;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.OldWizards.Online;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Common;
using DorbeVex.Common.Rebrand;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.AccountManagement.User;
using Operations.Logger;

namespace DorbeVex.Client.Library.Core
{
    public abstract class Build : Logged
    {
        public abstract IWizardBuilder WizardBuilder { get; }

        public abstract bool IsRebrandable { get; }

        public abstract string WizardHomeAppCaption(Account account = null);

        public abstract bool CanDelay { get; }

        public abstract bool CanUpgrade { get; }

        public abstract IFrmWizardHomePage GetHomePage(IAgentServiceClient client);

        public abstract FrmAbout FrmAbout { get; }

        public abstract VALSAFENWizardContainer WizardContainer { get; }

        public abstract bool AuthorizedToRun { get; }

        public abstract string GetAccountExpiredLink(Credentials credentials);

        public abstract BackupType AvailableBackupTypes { get; }

        protected Build()
        {
        }

        /// <summary>
        /// Each get returns a new PresenterLoader, so callers never share one instance; Context
        /// below behaves the same way.
        /// </summary>
        public virtual IPresenterLoader PresenterLoader
        {
            get { return new PresenterLoader(); }
        }

        public virtual OnlineBackupWizardContext Context
        {
            get { return new OnlineBackupWizardContext(); }
        }

        public void Initialize(string entityName)
        {
            using (this.Operation())
            {
                if (IsRebrandable)
                {
                    try
                    {
                        // Rebranding errors are logged and rethrown, so Initialize stops before
                        // InitializeCore. A failure to delete the icon in the other branch is only
                        // logged, and startup continues.
                        ApplyRebranding(entityName);
                    }
                    catch (Exception exception)
                    {
                        Log.Error(exception);
                        throw;
                    }
                }
                else
                {
                    try
                    {
                        // A non-rebrandable build removes any rebranded icon file, so only the
                        // default branding remains on disk.
                        if (File.Exists(ApplicationSettings.ApplicationRebrandedIconPath))
                        {
                            File.Delete(ApplicationSettings.ApplicationRebrandedIconPath);
                        }
                    }
                    catch (Exception exception)
                    {
                        Log.Error(exception, "Failed to delete the rebranded icon.");
                    }
                }
                InitializeCore();
            }
        }

        /// <summary>
        /// Registers the rebranding through ApplicationSettings first. When running as
        /// administrator it rebrands shortcuts directly; otherwise it opens a Norvolor SDK client
        /// with an empty callback, and the log line says the service does the work. In both cases
        /// the icon is then reloaded from the rebranded icon path.
        /// </summary>
        private void ApplyRebranding(string entityName)
        {
            using (var operation = this.Operation())
            {
                var rebranding = new WebRebranding(ApplicationSettings.UrlRebranding, ApplicationSettings.CommonApplicationDataFolder, entityName);
                ApplicationSettings.SetRebranding(rebranding);
                if (WindowsUserContext.AmIAdministrator())
                {
                    new ShortcutsRebrander(rebranding).Apply();
                }
                else
                {
                    operation.Info("Not running as administrator; shortcuts are rebranded through the service.");
                    using (var communicator = new NorvolorSDKCommunicator(() => Global.Account))
                    {
                        communicator.ExecuteWithGetNorvolorClient((client, identity) => { });
                    }
                }
                ImageResource.ReloadIconFromFile(ApplicationSettings.ApplicationRebrandedIconPath);
            }
        }

        protected virtual void InitializeCore()
        {
        }

        public virtual string SignUpButtonText
        {
            get { return Resources.CreateFreeTrial; }
        }

        public virtual string OpenSsoButtonText
        {
            get { return Resources.OpenSsoButtonText; }
        }
    }
}
