/*
 * Modal bootstrapper dialog that asks the user to install the .NET Framework before the app
 * installs. OnLoad applies the localized texts. OK shows a marquee bar, disables both buttons and
 * starts the engine's Detect. The dialog closes with OK when the engine reports that the package
 * with ID DotnetInstaller has completed. Cancel closes it with Cancel, and a user close is refused
 * while the bar shows and the result is Cancel.
 */
using System;
using System.Windows.Forms;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace VALSAFEN.Installer.WixSharp.UI
{
    public partial class ProgressFrm : Form
    {
        /// <summary>
        /// This is null when the form is built by the parameterless constructor, and Engine is then
        /// null too.
        /// </summary>
        private readonly BootstrapperApplication _application;

        // ReSharper disable once InconsistentNaming
        protected Engine Engine => _application?.Engine;

        public ProgressFrm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The subscription made here means any ExecutePackageComplete for the DotnetInstaller
        /// package sets DialogResult to OK, which closes a form shown with ShowDialog.
        /// </summary>
        public ProgressFrm(BootstrapperApplication application)
        {
            InitializeComponent();
//          ReSharper disable once AssignNullToNotNullAttribute
            var path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            this.Icon = System.Drawing.Icon.ExtractAssociatedIcon(path);
            _application = application;
            _application.ExecutePackageComplete += (s, e) =>
                                                   {
                                                       if (e.PackageId == "DotnetInstaller")
                                                           DialogResult = DialogResult.OK;
                                                   };
        }

        /// <summary>
        /// Load is raised after the handle exists, so the label text set here replaces the text
        /// OnHandleCreated built.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // ReSharper disable once SpecifyACultureInStringConversionExplicitly
            Text = Engine?.StringVariables["ApplicationCaption"];
            netFrameworkRequiredLbl.Text = string.Format(Tools.Resources.I.RequiresNetFrameworkText, InstallerConstants.MinDotnetFrameworkVersion);
            label1.Text = Tools.Resources.I.RestartRequiredAfterInstall_Text;
            OkBtn.Text = Tools.Resources.I.DownloadAndInstallButtonText;
            CancelBtn.Text = Tools.Resources.I.CancelBtn_Text;
            
            base.OnLoad(e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            if (DesignMode)
            {
                return;
            }
            netFrameworkRequiredLbl.Text = $@"{netFrameworkRequiredLbl.Text}{InstallerConstants.MinDotnetFrameworkVersion}";
            base.OnHandleCreated(e);
        }

        /// <summary>
        /// Disabling both buttons prevents a second Detect or a cancel after the user has agreed.
        /// Making the marquee bar visible also arms the close guard in OnFormClosing.
        /// </summary>
        private void OkBtn_Click(object sender, EventArgs e)
        {
            Engine.Log(LogLevel.Standard, @"The user has confirmed the .NET Framework installation");
            DownloadProgressBar.Visible = true;
            OkBtn.Enabled = false;
            CancelBtn.Enabled = false;
            // ReSharper disable once PossibleNullReferenceException
            Engine.Detect(Handle);
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            Engine.Log(LogLevel.Standard, @"The user does not confirm the .NET Framework installation");
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Refuses a close-box close while the progress bar shows and the result is Cancel. The OK
        /// result set on package completion is not blocked.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing && DownloadProgressBar.Visible && DialogResult == DialogResult.Cancel)
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }
}
