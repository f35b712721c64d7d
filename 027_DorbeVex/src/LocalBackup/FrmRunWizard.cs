/*
 * Dialog that hosts the ActiveX-based local backup wizard inside a WizardControl frame that
 * supplies the Back, Next and Cancel buttons. Button clicks are passed to the wizard, and the
 * wizard's change-button and focus events drive those buttons back. Keystrokes are forwarded to
 * the ActiveX window with SendMessage. A stack of visited pages is kept in step with page changes
 * to count steps and choose a title. One of the Load methods selects the wizard's mode. Closing
 * for any reason cancels the wizard, and FinishResult is set from either the summary page's choice
 * or the Finish event.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.InteropServices;

using AxLocalBackupLib;
using LocalBackupLib;

using DorbeVex.Client.Library.UI.OldWizards.Local;
using DorbeVex.Client.Library.UI.OldWizards;
using DorbeVex.Common;

namespace DorbeVex.LocalBackup
{
    public partial class FrmRunWizard : Form
    {
        /// <summary>
        /// Visited pages in order, with the current page on top. A revisited page pops everything
        /// above it, so the count tracks the path back to the start.
        /// </summary>
        readonly Stack steps = new Stack();

        #region class FormResources

        /// <summary>
        /// Per-page presentation data built by GetFormResources. Only Title is exposed, as a
        /// literal string.
        /// </summary>
        private class FormResources
        {
            #region Fields

            private string _leftPaneText = string.Empty;
            private string title = string.Empty;
            #endregion //Fields

            #region Constructor

            public FormResources() { }

            #endregion Constructor

            #region Properties

            public string Title
            {
                get { return title; }
                set { title = value; }
            }
            #endregion //Properties
        }
        #endregion class FormResources

        #region Constructor


        /// <summary>
        /// Next starts disabled and is enabled only when the wizard raises ChangeNextButton. The
        /// focus and key hooks route keyboard input from the frame to the hosted ActiveX control.
        /// </summary>
        public FrmRunWizard()
        {
            InitializeComponent();

            wizardControl.ContainerPanel.GotFocus += ContainerPanel_GotFocus;
            wizardControl.OnProcessCmdKey += WizardControlOnProcessCmdKey;

            this.ucLocalBackupWizard.SetTransparent();

            wizardControl.NextButton.Enabled = false;
            wizardControl.ClickBack += BackButton_Click;
            wizardControl.ClickNext += NextButton_Click;
            wizardControl.Finish += WizardControlFinish;
            wizardControl.Canceled += OnWizardCanceled;
        }

        /// <summary>
        /// Propagates the colour to both hosted controls, so one assignment restyles the whole
        /// dialog.
        /// </summary>
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
                ucLocalBackupWizard.ForeColor = value;
                wizardControl.ForeColor = value;
            }
        }

        #endregion Constructor


        #region Properties

        /// <summary>
        /// Gets or sets the finish status.
        /// </summary>
        /// <value>The finish status.</value>
        public FinishResult FinishResult
        {
            get;
            set;
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Close raises FormClosing, which in turn cancels the wizard.
        /// </summary>
        private void OnWizardCanceled(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region DLL import

        /// <summary>
        /// Used only to pass keyboard messages from the frame to the ActiveX control's window.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        #endregion DLL import

        #region Private methods

        #region Initialize and Wizad Event Handling

        public void LoadBackupUI()
        {
            this.ucLocalBackupWizard.LoadBackupUI();
            wizardControl.NextButton.Focus();
        }

        /// <summary>
        /// Same wizard call as LoadEditBackupSchedule, but it also hides Back, so the user cannot
        /// leave the schedule page backwards.
        /// </summary>
        public void LoadEditSchedule(Microsoft.Win32.TaskScheduler.Task task)
        {
            ucLocalBackupWizard.LoadEditSchedule(task);
            wizardControl.BackButton.Visible = false;
            wizardControl.NextButton.Focus();
        }

        public void LoadEditBackupSet(Microsoft.Win32.TaskScheduler.Task task, string fileName)
        {
            ucLocalBackupWizard.LoadEditBackupSet(task,fileName);
            wizardControl.NextButton.Focus();
        }

        public void LoadEditBackupSchedule(Microsoft.Win32.TaskScheduler.Task task)
        {
            ucLocalBackupWizard.LoadEditSchedule(task);
            wizardControl.NextButton.Focus();
        }

        public void LoadRestoreUI()
        {
            ucLocalBackupWizard.LoadRestoreUI();
            wizardControl.NextButton.Focus();
        }

        public void LoadRestoreFileUI(string filename)
        {
            ucLocalBackupWizard.LoadRestoreFileUI(filename);
            wizardControl.NextButton.Focus();
        }

        /// <summary>
        /// Advanced is shown only on SummaryPage. GetFormResources changes the steps stack, so it
        /// must run exactly once per page change.
        /// </summary>
        private void ucLocalBackupContainer_WizardPageChanged(object LocalBackupContainer, WizardPageChangedEventArgs PageChangedInfo)
        {
            btnAdvaced.Visible = PageChangedInfo.NewPageId == WizardPages.SummaryPage;
            ApplyFormResources(GetFormResources(PageChangedInfo.NewPageId));
        }


        /// <summary>
        /// Updates steps before building the title: a page already on the stack is popped back to,
        /// a new page is pushed. E.g. visiting A, B, C and returning to B pops C, leaving 2
        /// entries, giving "2 Steps".
        /// </summary>
        private FormResources GetFormResources(WizardPages wizardPageId)
        {
            FormResources fr = new FormResources();
            string fr_leftPaneText = string.Empty;

            if (steps.Contains(wizardPageId))
            {
                // The Contains check above guarantees the page is on the stack, so popping stops
                // once it is on top.
                while (!steps.Peek().Equals(wizardPageId) || steps.Count == 0)
                {
                    steps.Pop();
                }
            }
            else
            {
                steps.Push(wizardPageId);
            }

            if (steps.Count > 0)
            {
                fr_leftPaneText = string.Format("{0} Steps", steps.Count);
            }

            // Titles are assigned as the literal strings shown. Pages with no case, including
            // NothingPage and Undefined, keep an empty title.
            switch (wizardPageId)
            {
                case WizardPages.BackupTypePage:
                    fr.Title = "Manage a local backup";
                    break;
                case WizardPages.BackupModePage:
                    fr.Title = "LocalBackupStepForm_Title_BackupModePage, steps.Count)";
                    break;
                case WizardPages.BackupPreviousPage:
                    fr.Title = "LocalBackupStepForm_Title_SetupIncrementalBackup";
                    break;
                case WizardPages.BackupManageSchedules:
                    fr.Title = "LocalBackupStepForm_Title_ManageScheduledBackup";
                    break;
                case WizardPages.BackupFilesetPage:
                    fr.Title = "What do you want to backup?";
                    break;
                case WizardPages.BackupExcludesPage:
                    fr.Title = "LocalBackupStepForm_Title_BackupExcludesPage";
                    break;

                case WizardPages.BackupLocationPage:
                    fr.Title = "LocalBackupStepForm_Title_BackupLocationPage";
                    break;
                case WizardPages.BackupSettingsPage:
                    fr.Title = "LocalBackupStepForm_Title_BackupSettingsPage";
                    break;
                case WizardPages.BackupSchedulePage:
                    fr.Title = "LocalBackupStepForm_Title_BackupSchedulePage";
                    break;
                case WizardPages.BackupProgressPage:
                    fr.Title = "LocalBackupStepForm_Title_BackupProgressPage";
                    break;
                case WizardPages.RestoreLocationPage:
                    fr.Title = "LocalBackupStepForm_Title_RestoreLocationPage";
                    break;
                case WizardPages.RestoreModePage:
                    fr.Title = "LocalBackupStepForm_Title_RestoreModePage";
                    break;
                case WizardPages.RestoreDestinationPage:
                    fr.Title = "LocalBackupStepForm_Title_RestoreDestinationPage";
                    break;
                case WizardPages.RestoreFilesetPage:
                    fr.Title = "LocalBackupStepForm_Title_RestoreFilesetPage";
                    break;
                case WizardPages.RestoreSettingsPage:
                    fr.Title = "LocalBackupStepForm_Title_RestoreSettingsPage";
                    break;
                case WizardPages.RestoreProgressPage:
                    fr.Title = "LocalBackupStepForm_Title_RestoreProgressPage";
                    break;
                case WizardPages.EditScedulePage:
                    fr.Title = "LocalBackupStepForm_Title_EditScedulePage";
                    break;
                case WizardPages.SummaryPage:
                    fr.Title = "LocalBackupStepForm_Title_SummaryPage";
                    break;

                default:
                    break;
            }

            return fr;
        }

        private void ApplyFormResources(FormResources formResources)
        {
        }


        /// <summary>
        /// Control changes are only logged, using the ActiveX enum's name for the control.
        /// </summary>
        private void ShowControlSpecificInformation(object sender, WizardPageControlChangedEventArgs e)
        {
            SysLog.Info("Control event: " + e.Ctrl);
        }

        /// <summary>
        /// Reads the summary page's choice when the wizard exits. Any result other than
        /// CloseApplication sets GoToHomePage, and the form then closes.
        /// </summary>
        private void ucLocalBackupContainer_Exit(object sender, EventArgs e)
        {
            switch (ucLocalBackupWizard.GetResultType)
            {
                case BackupSummary.ResultType.CloseApplication:
                    FinishResult = FinishResult.CloseApplication;
                    break;
                case BackupSummary.ResultType.GoToHomePage:
                    FinishResult = FinishResult.GoToHomePage;
                    break;
                case BackupSummary.ResultType.GoToManageShedule:
                default:
                    FinishResult = FinishResult.GoToHomePage;
                    break;
            }
            this.Close();
        }

        #endregion

        #region Form UI Event Handling

        /// <summary>
        /// Runs on every close, whether from Cancel, Exit or the window frame, so the wizard is
        /// always told to cancel.
        /// </summary>
        private void LocalBackupStepForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.CancelLocalBackupContainer();
        }

        private void NextButton_Click(object sender, EventArgs e)
        {
            this.ucLocalBackupWizard.Next();
        }

        private void BackButton_Click(object sender, EventArgs e)
        {
            this.ucLocalBackupWizard.Back();
        }

        /// <summary>
        /// The wizard is cancelled before the result is stored. This handler does not close the
        /// form itself.
        /// </summary>
        private void WizardControlFinish(object sender, FinishWizardEventArgs args)
        {
            this.CancelLocalBackupContainer();
            FinishResult = args.Result;
        }

        #endregion Form UI Event Handling

        private void CancelLocalBackupContainer()
        {
            this.ucLocalBackupWizard.Cancel();
        }

        private void ucLocalBackupContainer_ChangeCancelButton(object sender, ChangeButtonEventArgs e)
        {
            ChangeButton(wizardControl.CancelButton, e);
        }

        private void ucLocalBackupContainer_ChangeBackButton(object sender, ChangeButtonEventArgs e)
        {
            ChangeButton(wizardControl.BackButton, e);
        }

        private void ucLocalBackupContainer_ChangeNextButton(object sender, ChangeButtonEventArgs e)
        {
            ChangeButton(wizardControl.NextButton, e);
        }

        /// <summary>
        /// A null Name leaves the button text unchanged, while Enabled and Visible are always
        /// applied from the event.
        /// </summary>
        private void ChangeButton(Button button, ChangeButtonEventArgs e)
        {
            if (null != e.Name) button.Text = e.Name;
            button.Enabled = e.Enabled;
            button.Visible = e.Visible;
        }

        #endregion Private methods

        #region Advaced Menu
        /// <summary>
        /// Pops the menu up at the button's bottom-left corner, using the form's coordinates.
        /// </summary>
        private void ShowAdvacedMenu()
        {
            ctmAdvanced.Show(this, new Point(btnAdvaced.Left, btnAdvaced.Bottom));
        }

        /// <summary>
        /// The menu is opened on both MouseDown and Click, so it also responds to keyboard
        /// activation through Click.
        /// </summary>
        private void btnAdvaced_MouseDown(object sender, MouseEventArgs e)
        {
            ShowAdvacedMenu();
        }

        private void btnAdvaced_Click(object sender, EventArgs e)
        {
            ShowAdvacedMenu();
        }

        private void mnuMiscBackupSettings_Click(object sender, EventArgs e)
        {
            this.ucLocalBackupWizard.ShowMiscBackupSettings();
        }

        private void mnuAddModifyFileExclusionFilters_Click(object sender, EventArgs e)
        {
            this.ucLocalBackupWizard.ShowAddModifyFileExclusionFilters();
        }
        #endregion Advaced Menu

        #region ActiveX forwarding

        private void ucLocalBackupContainer_NextButtonFocus(object sender, EventArgs e)
        {
            // Focus is delegated to the frame's own SetNextFocus rather than a direct focus call
            // on NextButton.
            wizardControl.SetNextFocus();
        }

        private void ucLocalBackupContainer_BackButtonFocus(object sender, EventArgs e)
        {
            wizardControl.BackButton.Focus();
        }

        /// <summary>
        /// When the frame's panel takes focus, focus moves on to the hosted wizard so its controls
        /// receive keyboard input.
        /// </summary>
        private void ContainerPanel_GotFocus(object sender, EventArgs e)
        {
            ucLocalBackupWizard.Focus();
        }

        /// <summary>
        /// Passes the raw message number, wParam and lParam unchanged to the ActiveX window through
        /// a synchronous SendMessage, and ignores the result.
        /// </summary>
        private void WizardControlOnProcessCmdKey(object sender, WizardControl.ProcessCmdKeyEventArgs e)
        {
            SendMessage(ucLocalBackupWizard.ucAxAxLocalBackup.Handle, (uint)e.Msg.Msg, e.Msg.WParam, e.Msg.LParam);
        }

        #endregion ActiveX forwarding

        private void ucWizardContainer_Load(object sender, EventArgs e)
        {

        }

        private void FrmRunWizard_Load(object sender, EventArgs e)
        {
            //Make the window active!
           this.Activate();
        }

    }
}
