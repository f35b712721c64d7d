/*
 * Hosts a home page from which the user starts backup and recovery wizards and routes every wizard
 * outcome through HandleFinishResult. Wizards are either built in-process through the presenter
 * loader, created by an older wizard factory, or run as an external executable whose exit code is
 * mapped to a result. HandleFinishResult either shows the page again or closes it after recording
 * why, in GoToClassicView, the close-application flag or DialogResult.Retry. The constructor must
 * create build and presenterLoader before any Run method is called. When the page is first shown,
 * it asks UltrasafeMax accounts for a pass phrase; other accounts get a background check for
 * backed-up files that may lead to a change of account type.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Backup.FileSystem;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Contracts.Pelnotia.ImageStream;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.UI.OldWizards;
using DorbeVex.Client.Library.UI.OldWizards.Online;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Common;
using DorbeVex.Common.Exceptions;

namespace DorbeVex.Client.Library.UI
{
    public class FrmBaseWizardHomePage : Form, IFrmWizardHomePage
    {
        /// <summary>
        /// Shown as the message text when changing the account type fails with an exception other
        /// than VALSAFENException.
        /// </summary>
        private string UnknownError = "UnknownError";

        private Container components;

        /// <summary>
        /// Path handed, quoted, to the external wizard by RunLocalRecoveryWizard.
        /// </summary>
        private string localBackupFile;

        /// <summary>
        /// Set by HandleFinishResult for the GoToClassicView result; while it is true,
        /// BaseFormClosing closes the page without asking about a running recovery.
        /// </summary>
        private bool goToClassicView;

        /// <summary>
        /// Written only through the explicit IFrmWizardHomePage.Recreate setter, so the public
        /// Recreate property stays read-only.
        /// </summary>
        private bool recreate;

        /// <summary>
        /// Set for the CloseApplication result, and like GoToClassicView it lets BaseFormClosing
        /// skip the recovery question.
        /// </summary>
        private bool closeApplication;

        private bool forceShowExchange;

        /// <summary>
        /// Set by Logout before Close, so whoever opened the page can tell a logout apart from
        /// other closes.
        /// </summary>
        private bool isLogout;

        /// <summary>
        /// Stays null in designer mode, as does presenterLoader.
        /// </summary>
        private readonly BuildUi build;

        private readonly IPresenterLoader presenterLoader;

        public string LocalBackupFile
        {
            get
            {
                return localBackupFile;
            }
            set
            {
                localBackupFile = value;
            }
        }

        public bool GoToClassicView
        {
            get
            {
                return goToClassicView;
            }
            set
            {
                goToClassicView = value;
            }
        }

        public bool Recreate
        {
            get
            {
                return recreate;
            }
        }

        private void SetRecreate(bool value)
        {
            recreate = value;
        }

        private bool IsCloseApplication()
        {
            return closeApplication;
        }

        private void SetCloseApplication(bool value)
        {
            closeApplication = value;
        }

        public bool ForceShowExchange
        {
            get
            {
                return forceShowExchange;
            }
            set
            {
                forceShowExchange = value;
            }
        }

        public bool IsLogout
        {
            get
            {
                return isLogout;
            }
            set
            {
                isLogout = value;
            }
        }

        /// <summary>
        /// InitializeComponent runs first so the Shown handler is attached; the build objects are
        /// skipped in the designer, where no Run method may be used.
        /// </summary>
        protected FrmBaseWizardHomePage()
        {
            InitializeComponent();
            if (!DesignerDetector.IsComponentInDesignMode(this))
            {
                build = Global.BuildLoader.BuildUi();
                presenterLoader = build.PresenterLoader;
            }
        }

        /// <summary>
        /// Reuses the context held by build, sets the current account on it and shows the wizard
        /// modally at the home page's position. If the presenter's view is not a Form, nothing is
        /// shown and the page stays visible. Otherwise the page always comes back afterwards,
        /// whatever way the wizard was closed.
        /// </summary>
        protected void RunOnlineBackupWizard()
        {
            OnlineBackupWizardContext context = build.Context;
            context.Account = Global.Account;
            Wizard wizard = build.WizardBuilder.BuildOnlineBackupWizard(context);
            // The presenter is disposed after the form it produced, which the inner using disposes
            // first.
            using (IWizardPresenter presenter = presenterLoader.GetPresenter(wizard, RedrawSuspendMode.SuspendAlways))
            {
                Form form = presenter.GetView() as Form;
                if (form != null)
                {
                    using (form)
                    {
                        this.Visible = false;
                        form.StartPosition = FormStartPosition.Manual;
                        form.Location = Location;
                        form.ShowDialog();
                        HandleFinishResult(FinishResult.GoToHomePage);
                    }
                }
            }
        }

        /// <summary>
        /// The view is cast straight to Form, and the wizard keeps its own start position instead
        /// of the home page's location.
        /// </summary>
        protected void RunExchangeBackupWizard()
        {
            Wizard wizard = build.WizardBuilder.BuildExchangeBackupWizard(new ExchangeBackupWizardContext(Global.Account));
            using (Form form = (Form)(object)presenterLoader.GetPresenter(wizard, RedrawSuspendMode.NoSuspend).GetView())
            {
                this.Visible = false;
                form.ShowDialog();
                HandleFinishResult(FinishResult.GoToHomePage);
            }
        }

        /// <summary>
        /// Same pattern as the Exchange wizard but uses SuspendOnChange and opens at the home
        /// page's location.
        /// </summary>
        protected void RunSqlBackupWizard()
        {
            Wizard wizard = build.WizardBuilder.BuildMsSqlBackupWizard(new MsSqlBackupWizardContext(Global.Account));
            using (Form form = (Form)(object)presenterLoader.GetPresenter(wizard, RedrawSuspendMode.SuspendOnChange).GetView())
            {
                this.Visible = false;
                form.StartPosition = FormStartPosition.Manual;
                form.Location = Location;
                form.ShowDialog();
                HandleFinishResult(FinishResult.GoToHomePage);
            }
        }

        /// <summary>
        /// Every run starts from a new ImageStreamSettings instance rather than settings kept
        /// between runs.
        /// </summary>
        protected void RunImageStreamWizard()
        {
            Wizard wizard = build.WizardBuilder.BuildImageStreamWizard(new ImageStreamWizardContext(Global.Account, new ImageStreamSettings()));
            using (Form form = (Form)(object)presenterLoader.GetPresenter(wizard, RedrawSuspendMode.NoSuspend).GetView())
            {
                this.Visible = false;
                form.ShowDialog();
                HandleFinishResult(FinishResult.GoToHomePage);
            }
        }

        /// <summary>
        /// Unlike the other wizards, the result comes from the wizard's own FinishResult. The page
        /// takes over the wizard's final location, so it reappears where the user left the wizard.
        /// </summary>
        protected void RunOnlineRecoveryWizard()
        {
            using (WizardForm wizardForm = OnlineWizardFactory.Instance.CreateRecoveryBackupWizardForm(Global.Account))
            {
                wizardForm.WizardContainer.TitleTextColor = ApplicationSettings.TextColor_OnlineRestoreWizard_Header;
                wizardForm.WizardContainer.LeftPanelTextColor = ApplicationSettings.TextColor_OnlineRestoreWizard_LeftPanel;
                wizardForm.Location = Location;
                wizardForm.Text = Global.RebrandingHolder.ApplicationCaptionBranded;
                wizardForm.MaximizeBox = false;
                wizardForm.Icon = Icon;
                this.Visible = false;
                wizardForm.ShowDialog();
                Location = wizardForm.Location;
                HandleFinishResult(wizardForm.FinishResult);
            }
        }

        /// <summary>
        /// Runs SOBERWIZ.exe from the application folder and blocks the UI thread until it exits,
        /// then turns the exit code into a finish result through MapExitCode.
        /// </summary>
        protected void RunLocalBackupWizard()
        {
            Process process = null;
            int num = 0;
            bool started = false;
            try
            {
                process = new Process()
                {
                    StartInfo = {
                        Arguments = "/SoberWizard",
                        FileName = Path.Combine(ApplicationSettings.ApplicationFolder, "SOBERWIZ.exe")
                    }
                };
                // Hidden before Start; if Start throws, the finally block maps code 0 to
                // GoToHomePage and shows the page again while the exception propagates.
                Hide();
                started = process.Start();
                process.WaitForExit();
            }
            finally
            {
                // Runs in finally, so the home page is restored or closed even if waiting fails.
                // If Start() threw, ExitCode is not read because the process never started.
                if (process != null)
                {
                    num = started ? process.ExitCode : 0;
                    process.Close();
                    HandleFinishResult(MapExitCode(num));
                }
            }
        }

        /// <summary>
        /// Same as RunLocalBackupWizard but passes LocalBackupFile as a quoted second argument. For
        /// example, C:\b\x.bak gives /SoberWizard "C:\b\x.bak", and a null path gives a pair of
        /// empty quotes.
        /// </summary>
        protected void RunLocalRecoveryWizard()
        {
            Process process = null;
            int num = 0;
            bool started = false;
            try
            {
                process = new Process()
                {
                    StartInfo = {
                        Arguments = string.Format("/SoberWizard \"{0}\"", LocalBackupFile),
                        FileName = Path.Combine(ApplicationSettings.ApplicationFolder, "SOBERWIZ.exe")
                    }
                };
                Hide();
                started = process.Start();
                process.WaitForExit();
            }
            finally
            {
                // ExitCode is read only when the process actually started; otherwise 0 stands for
                // a normal return home.
                if (process != null)
                {
                    num = started ? process.ExitCode : 0;
                    process.Close();
                    HandleFinishResult(MapExitCode(num));
                }
            }
        }

        /// <summary>
        /// Codes 1, 2 and 3 choose classic view, application close and logout. Code 0 and any other
        /// value, for example 7 or -1, return to the home page.
        /// </summary>
        private static FinishResult MapExitCode(int exitCode)
        {
            int num = exitCode;
            switch (num)
            {
                case 0:
                    {
                        return FinishResult.GoToHomePage;
                    }
                case 1:
                    {
                        return FinishResult.GoToClassicView;
                    }
                case 2:
                    {
                        return FinishResult.CloseApplication;
                    }
                case 3:
                    {
                        return FinishResult.Logout;
                    }
                default:
                    {
                        return FinishResult.GoToHomePage;
                    }
            }
        }

        /// <summary>
        /// Builds the upgrade address from the account credentials with MainWindow as the source,
        /// fills in the placeholders and opens it through ProcessHelper.
        /// </summary>
        protected void OpenUpgradeAccount()
        {
            string str = UpgradeHelper.BuildUpgradeUrl(Global.Account.Credentials, UpgradePageSource.MainWindow);
            str = ReplaceUrlPlaceholders(str);
            ProcessHelper.RunProcess(str);
        }

        protected void OpenMyAccount()
        {
            string str = ReplaceUrlPlaceholders(ApplicationSettings.UrlMyAccountPage);
            if (!Regex.IsMatch(str, "^(http|https|ftp|mailto|file)\\:\\/\\/.*$"))
            {
                SysLog.Error(string.Format("Can't open invalid URL: \"{0}\" . Expected valid URI.", ApplicationSettings.UrlMyAccountPage), new object[0]);
                return;
            }
            ProcessHelper.RunProcess(str);
        }

        /// <summary>
        /// Replaces every occurrence of each placeholder with the URL-escaped account value; a
        /// login of "a b" becomes "a%20b". The url argument must not be null.
        /// </summary>
        private string ReplaceUrlPlaceholders(string url)
        {
            if (url.Contains("<username>"))
            {
                url = url.Replace("<username>", Uri.EscapeDataString(Global.Account.Login));
            }
            if (url.Contains("<password>"))
            {
                url = url.Replace("<password>", Uri.EscapeDataString(Global.Account.PasswordEncForWeb));
            }
            return url;
        }

        /// <summary>
        /// Refreshes the file system cache before closing. Unlike the Logout finish result, it
        /// marks IsLogout and leaves DialogResult unchanged.
        /// </summary>
        protected void Logout()
        {
            FileSystemCache.Instance.Refresh();
            IsLogout = true;
            Close();
        }

        /// <summary>
        /// Returns true only when a recovery is in progress and the user answers No, meaning the
        /// close should be cancelled. Answering Yes clears FrmRecovery.RecoverInProgress and lets
        /// the close proceed. Classic view and application close bypass the question.
        /// </summary>
        protected bool BaseFormClosing()
        {
            bool flag;
            if (GoToClassicView)
            {
                flag = false;
            }
            else if (IsCloseApplication())
            {
                flag = false;
            }
            else if (!FrmRecovery.RecoverInProgress)
            {
                flag = false;
            }
            else if (DialogResult.No != ElriVia.Show(this, Resources.CloseRecovery, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                FrmRecovery.RecoverInProgress = false;
                flag = false;
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Shown modally and owned by this page; the finally block disposes the dialog even if
        /// ShowDialog throws.
        /// </summary>
        protected void ShowOptions()
        {
            FrmOptions frmOption = new FrmOptions()
            {
                Icon = Icon
            };
            try
            {
                frmOption.ShowDialog(this);
            }
            finally
            {
                if (frmOption != null)
                {
                    frmOption.Dispose();
                }
            }
        }

        /// <summary>
        /// GoToHomePage and Skip show the page again, and the three closing results record their
        /// reason before Close. Any other value leaves the page as it is, which may be hidden. The
        /// Logout result sets DialogResult.Retry but not IsLogout.
        /// </summary>
        private void HandleFinishResult(FinishResult result)
        {
            FinishResult finishResult = result;
            switch (finishResult)
            {
                case FinishResult.GoToHomePage:
                case FinishResult.Skip:
                    {
                        Show();
                        return;
                    }
                case FinishResult.GoToClassicView:
                    {
                        GoToClassicView = true;
                        Close();
                        break;
                    }
                case FinishResult.CloseApplication:
                    {
                        SetCloseApplication(true);
                        Close();
                        break;
                    }
                case FinishResult.Logout:
                    {
                        DialogResult = DialogResult.Retry;
                        Close();
                        break;
                    }
                default:
                    {
                        return;
                    }
            }
        }

        /// <summary>
        /// Keeps asking while no encrypted pass phrase is stored. Cancelling any dialog ends the
        /// loop and leaves the phrase empty. A phrase is stored and saved only after
        /// VerifyPassPhrase accepts it; a rejected phrase shows every message of the exception, and
        /// the loop asks again.
        /// </summary>
        private void AskForPassPhrase()
        {
            while (string.IsNullOrEmpty(Global.Account.PassPhraseEncrypted))
            {
                using (FrmUltrasafeMaxPassPhrase frmUltrasafeMaxPassPhrase = new FrmUltrasafeMaxPassPhrase())
                {
                    frmUltrasafeMaxPassPhrase.Icon = Icon;
                    frmUltrasafeMaxPassPhrase.StartPosition = FormStartPosition.CenterParent;
                    if (frmUltrasafeMaxPassPhrase.ShowDialog(this) != DialogResult.OK)
                    {
                        break;
                    }
                    string encrypt = frmUltrasafeMaxPassPhrase.PassPhrase.Encrypt(null);
                    try
                    {
                        Global.Account.VerifyPassPhrase(encrypt);
                        Global.Account.PassPhraseEncrypted = encrypt;
                        Global.AccountRepository.Save(Global.Account);
                        break;
                    }
                    catch (Exception exception)
                    {
                        ElriVia.Show(this, exception.AllMessages(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
        }

        /// <summary>
        /// The check runs on a pool thread, and the continuation is scheduled on the current
        /// synchronization context so that OnBackedUpFilesChecked can show dialogs. This must
        /// therefore be called from the UI thread, as the Shown handler does.
        /// </summary>
        private void CheckForBackedUpFiles()
        {
            Task.Factory.StartNew<bool>(HasBackedUpFiles).ContinueWith(new Action<Task<bool>>(OnBackedUpFilesChecked), TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// The Shown handler does nothing in the designer. An UltrasafeMax account without a stored
        /// pass phrase is asked for one; any other account not yet asked about a change gets the
        /// background check.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(FrmBaseWizardHomePage));
            SuspendLayout();
            componentResourceManager.ApplyResources(this, "$this");
            Name = "FrmBaseWizardHomePage";
            EventHandler eventHandler = (object sender, EventArgs e) => {
                if (DesignerDetector.IsComponentInDesignMode(this))
                {
                    return;
                }
                if (Global.Account.SecurityType != SecurityType.UltrasafeMax)
                {
                    if (!Global.Account.AlreadyAskedToChangeAccount)
                    {
                        CheckForBackedUpFiles();
                    }
                }
                else if (string.IsNullOrEmpty(Global.Account.PassPhraseEncrypted))
                {
                    AskForPassPhrase();
                }
            };
            Shown += eventHandler;
            ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The setter goes through SetRecreate, because the class itself exposes Recreate with a
        /// getter only.
        /// </summary>
        bool IFrmWizardHomePage.Recreate
        {
            get
            {
                return Recreate;
            }
            set
            {
                SetRecreate(value);
            }
        }

        /// <summary>
        /// Left and Top are integer pixel positions, widened to double for the interface.
        /// </summary>
        double IFrmWizardHomePage.Left => Left;

        double IFrmWizardHomePage.Top => Top;

        /// <summary>
        /// A form is shown in the home page's place and the home page comes back when it closes;
        /// any other control is put on top of the page.
        /// </summary>
        void IFrmWizardHomePage.SetWindowsFormsContent(Control control)
        {
            Form form = control as Form;
            if (form == null)
            {
                Controls.Add(control);
                control.BringToFront();
                return;
            }
            form.StartPosition = FormStartPosition.Manual;
            form.Location = Location;
            // The form is shown modelessly, so this method returns at once. The form is disposed
            // by its own FormClosed handler, which then brings the home page back.
            form.FormClosed += (object sender, FormClosedEventArgs e) => {
                form.Dispose();
                HandleFinishResult(FinishResult.GoToHomePage);
            };
            Hide();
            form.Show();
        }

        /// <summary>
        /// Same as a wizard ending with GoToHomePage: the page is shown again.
        /// </summary>
        void IFrmWizardHomePage.GoToHomePage()
        {
            HandleFinishResult(FinishResult.GoToHomePage);
        }

        /// <summary>
        /// This page has no welcome page: it stays on the home page and tells the caller that no
        /// start-up mode was picked.
        /// </summary>
        void IFrmWizardHomePage.GoToWelcomePage(Action<StartupModes> completed)
        {
            HandleFinishResult(FinishResult.GoToHomePage);
            if (completed != null)
            {
                completed(StartupModes.None);
            }
        }

        Icon IFrmWizardHomePage.Icon
        {
            get
            {
                return Icon;
            }
            set
            {
                Icon = value;
            }
        }

        /// <summary>
        /// A faulted check is ignored without a message. Nothing happens unless the active form is
        /// still a home page of this type, so a wizard opened in the meantime suppresses the offer.
        /// The change is offered only when the account has no backed-up files, and the account is
        /// saved only if ChangeAccountType succeeds. A VALSAFENException shows its own message; any
        /// other exception shows UnknownError.
        /// </summary>
        private void OnBackedUpFilesChecked(Task<bool> task)
        {
            Form activeForm;
            if (task.Exception == null)
            {
                activeForm = Form.ActiveForm;
                if (!(activeForm is FrmBaseWizardHomePage))
                {
                    return;
                }
                if (!task.Result)
                {
                    using (FrmChangeAccountTypeDialog frmChangeAccountTypeDialog = new FrmChangeAccountTypeDialog(Global.Account.SecurityType))
                    {
                        frmChangeAccountTypeDialog.Icon = Icon;
                        frmChangeAccountTypeDialog.StartPosition = FormStartPosition.CenterParent;
                        if (frmChangeAccountTypeDialog.ShowDialog(this) == DialogResult.OK)
                        {
                            string passPhrase = frmChangeAccountTypeDialog.PassPhrase;
                            try
                            {
                                Global.Account.ChangeAccountType(frmChangeAccountTypeDialog.NewSecurityType, passPhrase);
                                Global.AccountRepository.Save(Global.Account);
                            }
                            catch (VALSAFENException valsaFenException)
                            {
                                ElriVia.Show(this, valsaFenException.Message, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                            catch (Exception)
                            {
                                ElriVia.Show(this, UnknownError, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                        }
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Runs on the pool thread started by CheckForBackedUpFiles and cannot be cancelled.
        /// </summary>
        private static bool HasBackedUpFiles()
        {
            return Global.Account.BackupServer.HasBackedUpFiles(System.Threading.CancellationToken.None);
        }
    }
}
