/*
 * Hosts the local backup and restore wizard control inside a generic wizard frame and passes
 * traffic both ways between them. The frame's Back and Next clicks, Finish and command keys are
 * forwarded to the inner wizard. The inner wizard's events drive the frame: page changes set a
 * step-numbered title and left-pane text, control events swap the left-pane text for a while, and
 * button-change events relabel, enable or hide the frame's buttons. After construction, a caller
 * picks the flow with one of the Load methods. Closing or finishing the form cancels the inner
 * wizard and sets FinishResult.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DorbeVex.Client.Library.UI.OldWizards.Online;
using DorbeVex.Common;
using VALSAFEN.Integration.Scheduler2;
using DorbeVex.LocalBackup;
using VALSAFEN.Client.Core.Settings;
using Task = Microsoft.Win32.TaskScheduler.Task;

namespace DorbeVex.Client.Library.UI.OldWizards.Local
{
    public class LocalBackupStepForm : WizardForm
    {
        private IContainer components;

        //Each time a new page is changed, it notesd in the stack what form it is.  This is used
        //to name the step that the client is on
        private readonly Stack steps = new Stack();
        /// <summary>
        /// Left-pane text saved just before a control event replaces it, and written back by the
        /// eShowNothing event.
        /// </summary>
        private string currentDescription = string.Empty;
        private ContextMenu ctmAdvanced;
        private MenuItem mnuMiscBackupSettings;
        private MenuItem mnuAddModifyFileExclusionFilters;
        private Button btnAdvaced;
        private LocalBackupWizard ucLocalBackupContainer;
	    private BaseWizardContainer ucBaseWizardContainer;

        public LocalBackupStepForm()
        {
            InitializeComponent();

            // In the designer the constructor stops once the controls are built, so the factory
            // size, event wiring and panel layout below are applied only at run time.
            if (DesignerDetector.IsComponentInDesignMode(this))
            {
                return;
            }

	        Size = OnlineWizardFactory.Instance.FormSize;	
            // wizardContainer is the field inherited from WizardForm; it points at the same frame
            // this form drives.
            wizardContainer = ucBaseWizardContainer;

            ucBaseWizardContainer.ContainerPanel.GotFocus += new EventHandler(ContainerPanel_GotFocus);
	        ucBaseWizardContainer.OnProcessCmdKey += new BaseWizardContainer.ProcessCmdKeyEventHandler(ucBaseWizardContainer_OnProcessCmdKey);

            ucLocalBackupContainer.SetTransparent();

	        // The only code here that turns Next back on is ChangeButton, reached through the
	        // inner wizard's ChangeNextButton event.
	        ucBaseWizardContainer.NextButton.Enabled = false;//set to false since we wait for the backup page to become enabled
	        ucBaseWizardContainer.ClickBack += new EventHandler(BackButton_Click);
            ucBaseWizardContainer.ClickNext += new EventHandler(NextButton_Click);
            ucBaseWizardContainer.Finish += new FinishWizardEventHandler(ucBaseWizardContainer_Finish);
	        ucBaseWizardContainer.ContainerPanel.Width = 545;
	        ucBaseWizardContainer.ContainerPanel.Left = 177;
        }

        /// <summary>
        /// Starts the backup flow and applies the backup colour scheme; LoadRestoreUI does the same
        /// with the restore colours.
        /// </summary>
        public void LoadBackupUI()
        {
            ucLocalBackupContainer.LoadBackupUI();

            ucBaseWizardContainer.TitleTextColor = ApplicationSettings.TextColor_LocalBackupWizard_Header;
            ucBaseWizardContainer.LeftPanelTextColor =
                ApplicationSettings.TextColor_LocalBackupWizard_LeftPanel;
            ucBaseWizardContainer.NextButton.Focus();
        }

        /// <summary>
        /// Hides Back, unlike LoadEditBackupSchedule, which makes the same inner call but leaves
        /// Back as it was.
        /// </summary>
        public void LoadEditSchedule(Task task)
        {
            ucLocalBackupContainer.LoadEditSchedule(task);
            ucBaseWizardContainer.BackButton.Visible = false;
            ucBaseWizardContainer.NextButton.Focus();
        }

        /// <summary>
        /// Like the other edit and file loaders, this sets no title or panel colours, so the frame
        /// keeps the colours it already has.
        /// </summary>
        public void LoadEditBackupSet(Task task, string fileName)
        {
            ucLocalBackupContainer.LoadEditBackupSet(task, fileName);
			ucBaseWizardContainer.NextButton.Focus();
        }

        public void LoadEditBackupSchedule(Task task)
        {
            ucLocalBackupContainer.LoadEditSchedule(task);            
			ucBaseWizardContainer.NextButton.Focus();
        }

        public void LoadRestoreUI()
        {
            ucLocalBackupContainer.LoadRestoreUI();
            ucBaseWizardContainer.TitleTextColor = ApplicationSettings.TextColor_LocalRestoreWizard_Header;
            ucBaseWizardContainer.LeftPanelTextColor =
                ApplicationSettings.TextColor_LocalRestoreWizard_LeftPanel;
            ucBaseWizardContainer.NextButton.Focus();
        }

        public void LoadRestoreFileUI(string filename)
        {
            ucLocalBackupContainer.LoadRestoreFileUI(filename);
			ucBaseWizardContainer.NextButton.Focus();
        }

        /// <summary>
        /// Runs on every page change. The Advanced button shows only on the summary page, and
        /// building the resources also updates the step stack.
        /// </summary>
        private void ucLocalBackupContainer_WizardPageChanged(object LocalBackupContainer, WizardPageChangedEventArgs PageChangedInfo)
        {
            btnAdvaced.Visible = PageChangedInfo.NewPageId == WizardPages.SummaryPage;

            ApplyFormResources(GetFormResources(PageChangedInfo.NewPageId));
        }
    
        /// <summary>
        /// Both strings start empty, so a page with no case in GetFormResources, such as
        /// NothingPage, clears the frame's title and description.
        /// </summary>
        private class FormResources
        {
            string title = string.Empty;
            public string Title    
            {
                get { return title; }   
                set { title = value; }         
            }
            string _leftPaneText = string.Empty;

	        public FormResources()
	        {
	        }

	        public string LeftPaneText
	        {
		        get { return _leftPaneText; }
		        set { _leftPaneText = value; }
	        }
        }

        /// <summary>
        /// Builds the title and left-pane text for a page and keeps the step stack in step with
        /// navigation. The step number shown is the stack depth after the update, so moving back
        /// lowers it and moving forward raises it.
        /// </summary>
        private FormResources GetFormResources(WizardPages wizardPageId)
        {
            //this method names the page (ie, step is the page) and the 
            //left pane description

            FormResources f = new FormResources();
            string step = string.Empty;

            // Revisiting a page pops every page above it. For example, with a stack of
            // BackupTypePage, BackupFilesetPage and BackupLocationPage, going back to
            // BackupFilesetPage pops one entry, so the count becomes 2. A new page is pushed, so
            // the count goes up by one.
            if (steps.Contains(wizardPageId))
            {
                while (!((WizardPages)steps.Peek()).Equals(wizardPageId) || steps.Count == 0)
                {
                    steps.Pop();
                }
            }
            else
            {
                steps.Push(wizardPageId);
            }
            //end if
            if (steps.Count > 0)
                step = string.Format(Resources.LocalBackupStepForm_Step, steps.Count);

            switch (wizardPageId)
            {
                // Pages without the step prefix, such as the manage, excludes, settings, progress,
                // edit-schedule and summary pages, are still pushed, so they still count toward
                // later step numbers.
                case WizardPages.BackupTypePage:
                    f.Title = step + Resources.LocalBackupStepForm_Title_ManageLocalBackup;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_ManageLocalBackup;
                    break;
                case WizardPages.BackupModePage:
                    // This page passes the depth into its own title format instead of using the
                    // shared step prefix.
                    f.Title = string.Format(Resources.LocalBackupStepForm_Title_BackupModePage, steps.Count);
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_BackupModePage;
                    break;
                case WizardPages.BackupPreviousPage:
                    f.Title = step + Resources.LocalBackupStepForm_Title_SetupIncrementalBackup;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_SetupIncrementalBackup;
                    break;
                case WizardPages.BackupManageSchedules:
                    f.Title = Resources.LocalBackupStepForm_Title_ManageScheduledBackup;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_ManageScheduledBackup;
                    break;
                case WizardPages.BackupFilesetPage:
                    f.Title = step + Resources.LocalBackupStepForm_Title_WhatDoYouWantToBackup;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_WhatDoYouWantToBackup;
                    break;
                case WizardPages.BackupExcludesPage:
                    f.Title = Resources.LocalBackupStepForm_Title_BackupExcludesPage;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_BackupExcludesPage;
                    break;
                case WizardPages.BackupLocationPage:
                    f.Title = step + Resources.LocalBackupStepForm_Title_BackupLocationPage;
                    // The left-pane text puts the configured local backup folder into its format
                    // string.
                    f.LeftPaneText = string.Format(Resources.LocalBackupStepForm_Left_BackupLocationPage,
                                                   ApplicationSettings.LocalBackupFolder);
                    break;
                case WizardPages.BackupSettingsPage:
                    f.Title = Resources.LocalBackupStepForm_Title_BackupSettingsPage;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_BackupSettingsPage;
                    break;
                case WizardPages.BackupSchedulePage:
                    f.Title = step + Resources.LocalBackupStepForm_Title_BackupSchedulePage;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_BackupSchedulePage;
                    break;
                case WizardPages.BackupProgressPage:
                    f.Title = Resources.LocalBackupStepForm_Title_BackupProgressPage;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_BackupProgressPage;
                    break;
                case WizardPages.RestoreLocationPage:
                    f.Title = step + Resources.LocalBackupStepForm_Title_RestoreLocationPage;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_RestoreLocationPage;
                    break;
                case WizardPages.RestoreModePage:
                    f.Title = step + Resources.LocalBackupStepForm_Title_RestoreModePage;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_RestoreModePage;
                    break;
                case WizardPages.RestoreDestinationPage:
                    f.Title = step + Resources.LocalBackupStepForm_Title_RestoreDestinationPage;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_RestoreDestinationPage;
                    break;
                case WizardPages.RestoreFilesetPage:
                    f.Title = step + Resources.LocalBackupStepForm_Title_RestoreFilesetPage;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_RestoreFilesetPage;
                    break;
                case WizardPages.RestoreSettingsPage:
                    f.Title = step + Resources.LocalBackupStepForm_Title_RestoreSettingsPage;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_RestoreSettingsPage;
                    break;
                case WizardPages.RestoreProgressPage:
                    f.Title = Resources.LocalBackupStepForm_Title_RestoreProgressPage;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_RestoreProgressPage;
                    break;
                case WizardPages.EditScedulePage:
                    f.Title = Resources.LocalBackupStepForm_Title_EditScedulePage;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_EditScedulePage;
                    break;
                case WizardPages.SummaryPage:
                    f.Title = Resources.LocalBackupStepForm_Title_SummaryPage;
                    f.LeftPaneText = Resources.LocalBackupStepForm_Left_SummaryPage;
                    break;
                // Leaves both strings empty, which blanks the frame's title and description.
                case WizardPages.NothingPage:
                    break;
            }
            return f;
        }

        /// <summary>
        /// Pushes the computed text into the frame; the description set here is what
        /// ShowControlSpecificInformation later saves and restores.
        /// </summary>
        private void ApplyFormResources(FormResources formResources)
        {
	        ucBaseWizardContainer.TitleText = formResources.Title;
            ucBaseWizardContainer.DescriptionText = formResources.LeftPaneText;
        }

        /// <summary>
        /// Win32 SendMessage, used to pass key messages straight to a child window's handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	    static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Swaps the left-pane text to describe the control the inner wizard reports. Every value
        /// except eShowNothing first saves the current text, so two such events in a row leave the
        /// first event's text saved, and eShowNothing then brings back that text.
        /// </summary>
        private void ShowControlSpecificInformation(object sender, WizardPageControlChangedEventArgs e)
        {
            SysLog.Info("Control event: " + e.Ctrl);
            // A value with no case below still saves the description but leaves it unchanged.
            if (e.Ctrl != LocalBackupLib._WizardControlEnum.eShowNothing)
                currentDescription = ucBaseWizardContainer.DescriptionText;
            switch (e.Ctrl)
            {
                case LocalBackupLib._WizardControlEnum.eShowMgScheds:
                    ucBaseWizardContainer.DescriptionText = Resources.LocalBackupStepForm_Left_ManageSchedules;
                    break;
                case LocalBackupLib._WizardControlEnum.eShowSelExisting:
                    ucBaseWizardContainer.DescriptionText = Resources.LocalBackupStepForm_Left_SelectExisting;
                    break;
                case LocalBackupLib._WizardControlEnum.eShowCreateIncremental:
                    ucBaseWizardContainer.DescriptionText = Resources.LocalBackupStepForm_Left_CreateIncremental;
                    break;
                case LocalBackupLib._WizardControlEnum.eShowFullbackup:
                    ucBaseWizardContainer.DescriptionText = Resources.LocalBackupStepForm_Left_FullBackup;
                    break;
                case LocalBackupLib._WizardControlEnum.eShowIncrementalbackup:
                    ucBaseWizardContainer.DescriptionText = Resources.LocalBackupStepForm_Left_IncrementalBackup;
                    break;
                // Puts back the text saved by the latest event that was not eShowNothing.
                case LocalBackupLib._WizardControlEnum.eShowNothing:
                    ucBaseWizardContainer.DescriptionText = currentDescription;
                    break;
            }
        }

        /// <summary>
        /// Turns the inner wizard's result into the form's FinishResult. CloseApplication maps to
        /// itself, and every other result, including GoToManageShedule, goes to the home page.
        /// </summary>
        private void ucLocalBackupContainer_Exit(object sender, EventArgs e)
        {
            switch (ucLocalBackupContainer.GetResultType)
            {
                case BackupSummary.ResultType.CloseApplication:
                    FinishResult = FinishResult.CloseApplication;
                    break;
                case BackupSummary.ResultType.GoToManageShedule:
                case BackupSummary.ResultType.GoToHomePage:
                default:
                    FinishResult = FinishResult.GoToHomePage;
                    break;
            }
            // Close raises FormClosing, which cancels the inner wizard.
            Close();
        }

        private void LocalBackupStepForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            CancelLocalBackupContainer();
        }

        private void NextButton_Click(object sender, EventArgs e)
        {
            ucLocalBackupContainer.Next();
        }

	    private void BackButton_Click(object sender, EventArgs e)
        {
            ucLocalBackupContainer.Back();
        }

		/// <summary>
		/// The inner wizard is cancelled before the frame's result is copied, so FinishResult
		/// reflects the frame's choice and not the mapping in the exit handler.
		/// </summary>
		private void ucBaseWizardContainer_Finish(object sender, FinishWizardEventArgs args)
        {
            CancelLocalBackupContainer();
            FinishResult = args.Result;
        }

        private void CancelLocalBackupContainer()
        {
            ucLocalBackupContainer.Cancel();
        }

        private void ucLocalBackupContainer_ChangeCancelButton(object sender, ChangeButtonEventArgs e)
        {
            ChangeButton(ucBaseWizardContainer.CancelButton, e);
        }

        private void ucLocalBackupContainer_ChangeBackButton(object sender, ChangeButtonEventArgs e)
        {
            ChangeButton(ucBaseWizardContainer.BackButton, e);
        }

        private void ucLocalBackupContainer_ChangeNextButton(object sender, ChangeButtonEventArgs e)
        {
            ChangeButton(ucBaseWizardContainer.NextButton, e);
        }

        /// <summary>
        /// Shared by the three button-change handlers. A null Name keeps the current caption, while
        /// Enabled and Visible are always copied from the event.
        /// </summary>
        private void ChangeButton(Button button, ChangeButtonEventArgs e)
        {
            if (e.Name != null)
                button.Text = e.Name;
            button.Enabled = e.Enabled;
            button.Visible = e.Visible;
        }

        private void ShowAdvacedMenu()
        {
            // The point is in this form's client coordinates, so the menu opens at the button's
            // bottom-left corner.
            ctmAdvanced.Show(this, new Point(btnAdvaced.Left, btnAdvaced.Bottom));
        }

        /// <summary>
        /// Both MouseDown and Click open the menu; Click also fires when the button is pressed from
        /// the keyboard.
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
            ucLocalBackupContainer.ShowMiscBackupSettings();
        }

        private void mnuAddModifyFileExclusionFilters_Click(object sender, EventArgs e)
        {
            ucLocalBackupContainer.ShowAddModifyFileExclusionFilters();
        }

        /// <summary>
        /// Lets the inner wizard move keyboard focus onto the frame's buttons.
        /// </summary>
        private void ucLocalBackupContainer_NextButtonFocus(object sender, EventArgs e)
        {
	        ucBaseWizardContainer.SetNextFocus();
        }

        private void ucLocalBackupContainer_BackButtonFocus(object sender, EventArgs e)
        {
            ucBaseWizardContainer.BackButton.Focus();
        }

        /// <summary>
        /// Focus that lands on the frame's content panel is handed on to the inner wizard.
        /// </summary>
        private void ContainerPanel_GotFocus(object sender, EventArgs e)
        {
            ucLocalBackupContainer.Focus();
        }

		/// <summary>
		/// Sends each command key the frame sees to the window handle of the inner wizard's
		/// ucAxAxLocalBackup control, with the message's code, wParam and lParam unchanged.
		/// </summary>
		private void ucBaseWizardContainer_OnProcessCmdKey(object sender,
        BaseWizardContainer.ProcessCmdKeyEventArgs e)
        {
            SendMessage(ucLocalBackupContainer.ucAxAxLocalBackup.Handle, (uint)e.Msg.Msg, e.Msg.WParam, e.Msg.LParam);
        }

	    /// <summary>
	    /// Keeps the window caption and the frame's title text the same; the getter reads the
	    /// caption back.
	    /// </summary>
	    public override string TitleText
	    {
		    get { return Text; }
		    set 
		    { 
				Text = value; 
			    ucBaseWizardContainer.TitleFormText = value;
		    }  
	    }

	    /// <summary>
	    /// Sends a new foreground colour on to both child controls, so setting it on the form
	    /// recolours the whole wizard.
	    /// </summary>
	    public override Color ForeColor
	    {
		    get
		    {
			    return base.ForeColor;
		    }
		    set
		    {
			    base.ForeColor = value;
                ucLocalBackupContainer.ForeColor = value;
			    ucBaseWizardContainer.ForeColor = value;
		    }
	    }

		/// <summary>
		/// Most properties are read from the form's resources by control name. The Advanced button
		/// and the frame come from factories, and the inner wizard is created directly. Controls
		/// added first sit in front in the z-order, so the inner wizard and the Advanced button are
		/// drawn over the frame. Every inner wizard event this form reacts to is wired here.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LocalBackupStepForm));
            this.ctmAdvanced = new System.Windows.Forms.ContextMenu();
            this.mnuMiscBackupSettings = new System.Windows.Forms.MenuItem();
            this.mnuAddModifyFileExclusionFilters = new System.Windows.Forms.MenuItem();
            this.btnAdvaced = LocalWizardFactory.Instance.CreateAdvancedButton();
            this.ucLocalBackupContainer = new DorbeVex.Client.Library.UI.OldWizards.Local.LocalBackupWizard();
            this.ucBaseWizardContainer = OnlineWizardFactory.Instance.CreateWizardContainer();
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LocalBackupStepForm_FormClosing);
            this.SuspendLayout();
            // 
            // ctmAdvanced
            // 
            this.ctmAdvanced.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuMiscBackupSettings,
            this.mnuAddModifyFileExclusionFilters});
            this.ctmAdvanced.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ctmAdvanced.RightToLeft")));
            // 
            // mnuMiscBackupSettings
            // 
            this.mnuMiscBackupSettings.Enabled = ((bool)(resources.GetObject("mnuMiscBackupSettings.Enabled")));
            this.mnuMiscBackupSettings.Index = 0;
            this.mnuMiscBackupSettings.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuMiscBackupSettings.Shortcut")));
            this.mnuMiscBackupSettings.ShowShortcut = ((bool)(resources.GetObject("mnuMiscBackupSettings.ShowShortcut")));
            this.mnuMiscBackupSettings.Text = resources.GetString("mnuMiscBackupSettings.Text");
            this.mnuMiscBackupSettings.Visible = ((bool)(resources.GetObject("mnuMiscBackupSettings.Visible")));
            this.mnuMiscBackupSettings.Click += new System.EventHandler(this.mnuMiscBackupSettings_Click);
            // 
            // mnuAddModifyFileExclusionFilters
            // 
            this.mnuAddModifyFileExclusionFilters.Enabled = ((bool)(resources.GetObject("mnuAddModifyFileExclusionFilters.Enabled")));
            this.mnuAddModifyFileExclusionFilters.Index = 1;
            this.mnuAddModifyFileExclusionFilters.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("mnuAddModifyFileExclusionFilters.Shortcut")));
            this.mnuAddModifyFileExclusionFilters.ShowShortcut = ((bool)(resources.GetObject("mnuAddModifyFileExclusionFilters.ShowShortcut")));
            this.mnuAddModifyFileExclusionFilters.Text = resources.GetString("mnuAddModifyFileExclusionFilters.Text");
            this.mnuAddModifyFileExclusionFilters.Visible = ((bool)(resources.GetObject("mnuAddModifyFileExclusionFilters.Visible")));
            this.mnuAddModifyFileExclusionFilters.Click += new System.EventHandler(this.mnuAddModifyFileExclusionFilters_Click);
            // 
            // btnAdvaced
            // 
            this.btnAdvaced.AccessibleDescription = resources.GetString("btnAdvaced.AccessibleDescription");
            this.btnAdvaced.AccessibleName = resources.GetString("btnAdvaced.AccessibleName");
            this.btnAdvaced.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnAdvaced.Anchor")));
            this.btnAdvaced.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnAdvaced.Dock")));
            this.btnAdvaced.Enabled = ((bool)(resources.GetObject("btnAdvaced.Enabled")));
            this.btnAdvaced.Font = ((System.Drawing.Font)(resources.GetObject("btnAdvaced.Font")));
            this.btnAdvaced.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnAdvaced.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnAdvaced.ImeMode")));
            this.btnAdvaced.Location = ((System.Drawing.Point)(resources.GetObject("btnAdvaced.Location")));
            this.btnAdvaced.Name = "btnAdvaced";
            this.btnAdvaced.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnAdvaced.RightToLeft")));
            this.btnAdvaced.Size = ((System.Drawing.Size)(resources.GetObject("btnAdvaced.Size")));
            this.btnAdvaced.TabIndex = ((int)(resources.GetObject("btnAdvaced.TabIndex")));
            this.btnAdvaced.Text = resources.GetString("btnAdvaced.Text");
            this.btnAdvaced.Visible = ((bool)(resources.GetObject("btnAdvaced.Visible")));
            this.btnAdvaced.Click += new System.EventHandler(this.btnAdvaced_Click);
            this.btnAdvaced.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnAdvaced_MouseDown);
            // 
            // ucLocalBackupContainer
            // 
            this.ucLocalBackupContainer.AccessibleDescription = resources.GetString("ucLocalBackupContainer.AccessibleDescription");
            this.ucLocalBackupContainer.AccessibleName = resources.GetString("ucLocalBackupContainer.AccessibleName");
            this.ucLocalBackupContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ucLocalBackupContainer.Anchor")));
            this.ucLocalBackupContainer.AutoScroll = ((bool)(resources.GetObject("ucLocalBackupContainer.AutoScroll")));
            this.ucLocalBackupContainer.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("ucLocalBackupContainer.AutoScrollMargin")));
            this.ucLocalBackupContainer.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("ucLocalBackupContainer.AutoScrollMinSize")));
            this.ucLocalBackupContainer.BackColor = System.Drawing.Color.SteelBlue;
            this.ucLocalBackupContainer.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ucLocalBackupContainer.BackgroundImage")));
            this.ucLocalBackupContainer.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ucLocalBackupContainer.Dock")));
            this.ucLocalBackupContainer.Enabled = ((bool)(resources.GetObject("ucLocalBackupContainer.Enabled")));
            this.ucLocalBackupContainer.Font = ((System.Drawing.Font)(resources.GetObject("ucLocalBackupContainer.Font")));
            this.ucLocalBackupContainer.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ucLocalBackupContainer.ImeMode")));
            this.ucLocalBackupContainer.Location = ((System.Drawing.Point)(resources.GetObject("ucLocalBackupContainer.Location")));
            this.ucLocalBackupContainer.Name = "ucLocalBackupContainer";
            this.ucLocalBackupContainer.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ucLocalBackupContainer.RightToLeft")));
            this.ucLocalBackupContainer.Size = ((System.Drawing.Size)(resources.GetObject("ucLocalBackupContainer.Size")));
            this.ucLocalBackupContainer.TabIndex = ((int)(resources.GetObject("ucLocalBackupContainer.TabIndex")));
            this.ucLocalBackupContainer.Visible = ((bool)(resources.GetObject("ucLocalBackupContainer.Visible")));
            this.ucLocalBackupContainer.ChangeCancelButton += new ChangeButtonEventHandler(this.ucLocalBackupContainer_ChangeCancelButton);
            this.ucLocalBackupContainer.Exit += new System.EventHandler(this.ucLocalBackupContainer_Exit);
            this.ucLocalBackupContainer.WizardPageControlChanged += new WizardPageControlChangedHandler(this.ShowControlSpecificInformation);
            this.ucLocalBackupContainer.WizardPageChanged += new WizardPageChangedHandler(this.ucLocalBackupContainer_WizardPageChanged);
            this.ucLocalBackupContainer.ChangeBackButton += new ChangeButtonEventHandler(this.ucLocalBackupContainer_ChangeBackButton);
            this.ucLocalBackupContainer.ChangeNextButton += new ChangeButtonEventHandler(this.ucLocalBackupContainer_ChangeNextButton);
            this.ucLocalBackupContainer.NextButtonFocus += new System.EventHandler(this.ucLocalBackupContainer_NextButtonFocus);
            this.ucLocalBackupContainer.BackButtonFocus += new System.EventHandler(this.ucLocalBackupContainer_BackButtonFocus);
            // 
            // ucBaseWizardContainer
            // 
            this.ucBaseWizardContainer.AccessibleDescription = resources.GetString("ucBaseWizardContainer.AccessibleDescription");
            this.ucBaseWizardContainer.AccessibleName = resources.GetString("ucBaseWizardContainer.AccessibleName");
            this.ucBaseWizardContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ucBaseWizardContainer.Anchor")));
            this.ucBaseWizardContainer.AutoScroll = ((bool)(resources.GetObject("ucBaseWizardContainer.AutoScroll")));
            this.ucBaseWizardContainer.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("ucBaseWizardContainer.AutoScrollMargin")));
            this.ucBaseWizardContainer.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("ucBaseWizardContainer.AutoScrollMinSize")));
            this.ucBaseWizardContainer.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ucBaseWizardContainer.BackgroundImage")));
            this.ucBaseWizardContainer.DescriptionText = "";
            this.ucBaseWizardContainer.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ucBaseWizardContainer.Dock")));
            this.ucBaseWizardContainer.Enabled = ((bool)(resources.GetObject("ucBaseWizardContainer.Enabled")));
            this.ucBaseWizardContainer.Font = ((System.Drawing.Font)(resources.GetObject("ucBaseWizardContainer.Font")));
            this.ucBaseWizardContainer.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ucBaseWizardContainer.ImeMode")));
            this.ucBaseWizardContainer.Location = ((System.Drawing.Point)(resources.GetObject("ucBaseWizardContainer.Location")));
            this.ucBaseWizardContainer.Name = "ucBaseWizardContainer";
            this.ucBaseWizardContainer.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ucBaseWizardContainer.RightToLeft")));
            this.ucBaseWizardContainer.Size = ((System.Drawing.Size)(resources.GetObject("ucBaseWizardContainer.Size")));
            this.ucBaseWizardContainer.TabIndex = ((int)(resources.GetObject("ucBaseWizardContainer.TabIndex")));
            this.ucBaseWizardContainer.Visible = ((bool)(resources.GetObject("ucBaseWizardContainer.Visible")));
            // 
            // LocalBackupStepForm
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this.ucLocalBackupContainer);
            this.Controls.Add(this.btnAdvaced);
            this.Controls.Add(this.ucBaseWizardContainer);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
            this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
            this.Name = "LocalBackupStepForm";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Releases the components container if one was set, then lets the base form dispose its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
	}
}
