/*
 * A wizard step that turns a scheduled backup task on or off, edits its timing, and sets whether
 * the task may run when the user is not logged on. LoadFromAccount finds the existing task by a
 * name built from the account login, then fills the checkboxes and the schedule editor from it.
 * AllowNext validates the step and, when running without logon is chosen, asks for Windows
 * credentials and keeps them in the credentials field. Apply then either deletes the task or saves
 * it with those credentials, so AllowNext has to run before Apply for the credentials to be
 * present. The description box shows RTF text built from the editor's value until loading or
 * saving replaces it with the next-run time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Enumerations;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI.UserControls;
using DorbeVex.Client.Library.UI.ValidatorControls;

using DorbeVex.Common;

namespace DorbeVex.Client.Library.UI.OldWizards.Online
{
    public class OnlineBackupSheduler : BaseWizardStep
    {
        /// <summary>
        /// Windows account credentials for schedule task
        /// </summary>
        protected WindowsCredentials credentials = null;        

        private ValidationSummary ucValidationSummary;
        protected InfoBox lblScheduleDescription;
        protected PictureCheckBox chkAllowToRun;
        private System.ComponentModel.Container components = null;
        protected ValsafenSheduleEdit ucSheduleEdit;
        protected PictureCheckBox chkAllow;
        
        public OnlineBackupSheduler()
        {
            InitializeComponent();
            // Builds the first RTF description from the editor's starting value;
            // ucSheduleEdit_ValueChanged rebuilds it after later edits.
            lblScheduleDescription.Rtf = TimeDescription;
        }

        /// <summary>
        /// Change sheduler state (on - off)
        /// </summary>
        public void ChangeSheduleState()
        {
            // chkAllow controls the editor and the second checkbox; turning it off clears the
            // description so no old time stays on screen.
            bool enabled = chkAllow.Checked;
            ucSheduleEdit.Enabled = enabled;
            chkAllowToRun.Enabled = enabled;
            lblScheduleDescription.Rtf = (enabled ? TimeDescription : "");
        }

        /// <summary>
        /// Reload sheduler data from account
        /// </summary>
        public bool LoadFromAccount(Account account)
        {
            // Apply builds the task name the same way, so loading, deleting and saving all refer
            // to the same system task.
            string TaskName = DorbeVex.Client.Library.TaskSheduler.TaskService.GetTORNEVOTaskName( account.Login );
            DorbeVex.Integration.Scheduler.Scheduler   scheduler = new Integration.Scheduler.Scheduler();
            DorbeVex.Integration.Scheduler.Task        tsk       = scheduler.LoadTask( TaskName );

            // A missing task means no schedule: unchecking chkAllow fires CheckedChanged, which
            // disables the editor, and the method returns false.
            if (tsk == null)
            {
                chkAllow.Checked = false;
                return false;
            }
            chkAllow.Checked = true;

            try
            {
                // Only the first trigger is read, so a task with several triggers shows just the
                // first one in the editor.
                TaskTimeBase t = TaskTimeBase.CreateTaskTime(tsk.Triggers[0]);
                ucSheduleEdit.Value = t;
            }
            catch (NotSupportedException e)
            {
                // A trigger type the editor cannot handle is logged and treated as if there were
                // no task, which switches the schedule off.
                SysLog.Error(e, "Scheduler not supported.");
                chkAllow.Checked = false;
                return false;
            }

            // next run description
            string time = (tsk.NextRunTime).ToString(ApplicationSettings.LongDateFormat + " " + ApplicationSettings.TimeFormat);
            // Runs after the editor's value is set, so this next-run line replaces the RTF that
            // ValueChanged may have just written.
            lblScheduleDescription.Text = string.Format(DorbeVex.Common.Resources.SS_Main_NextBackupRun, time);

            // Allow to run only when user is logged on
            bool AllowToRun = (tsk.Flags & DorbeVex.Integration.Scheduler.Flags.RUN_ONLY_IF_LOGGEDON) == DorbeVex.Integration.Scheduler.Flags.RUN_ONLY_IF_LOGGEDON;
            chkAllowToRun.Checked = !AllowToRun;

            return true;
        }

        /// <summary>
        /// Set default sheduler settings
        /// </summary>
        public void SetDefault()
        {
            // If this changes chkAllow, CheckedChanged fires and re-enables the editor and
            // chkAllowToRun.
            chkAllow.Checked = true;
            chkAllowToRun.Checked = false;
        }

        /// <summary>
        /// Save sheduler settings to the system task scheduler
        /// </summary>
        public void Apply(Account account)
        {
            try
            {
                // Cleared before any task work, so it stays cleared even if the schedule is
                // switched off or the save fails.
                account.IsFirstLaunchBackupWizard = false;
                string TaskName = DorbeVex.Client.Library.TaskSheduler.TaskService.GetTORNEVOTaskName( account.Login );

                //at first delete old sheduler task
                if (!chkAllow.Checked)
                {
                    // An unchecked schedule only removes the existing task; nothing new is saved.
                    DorbeVex.Client.Library.TaskSheduler.TaskService.DeleteVALSAFENScheduleTask(TaskName);
                    return;
                }

                TaskTimeBase tTime = ucSheduleEdit.Value;
                // Goes through the virtual hook so subclasses can change how the task is stored; a
                // null result means the task could not be created.
                Integration.Scheduler.Task task = SaveTaskTORNEVO(account, tTime);

                if (task != null)
                {
                    string time = (task.NextRunTime).ToString(ApplicationSettings.LongDateFormat + " "
                                                              + ApplicationSettings.TimeFormat);
                    this.lblScheduleDescription.Text = string.Format(DorbeVex.Common.Resources.SS_Main_NextBackupRun, time);
                }

                else{
                    ElriVia.Show(this,
                        DorbeVex.Common.Resources.MB_UnableCreateSchedule,
                        DorbeVex.Common.Resources.MB_Error,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                // Apply returns nothing, so a failure shows up only in the log and the message
                // box.
                SysLog.Error(ex, "Schedule backup saving error");
                SysLog.Info("Error saving schedule of backup: " + ex.Message);
                ElriVia.Show(this, ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
       
        /// <summary>
        /// Virtual method for saving the schedule task of the account
        /// </summary>
        protected virtual Integration.Scheduler.Task SaveTaskTORNEVO( Account account, TaskTimeBase taskTime )
        {
            // Passes the credentials that AllowNext collected; they are null if no dialog was
            // confirmed.
            return TaskService.SaveTaskTORNEVO(  account.Login, taskTime, credentials );
        }

        /// <summary>
        /// Check if it's posible to step next
        /// </summary>
        public override bool AllowNext()
        {
            // A failed validation blocks the step before any dialog opens.
            if (ucValidationSummary.IsValid() == false)
                return false;

            // Credentials are asked for only when the task is on and allowed to run without logon.
            // Cancelling unchecks chkAllowToRun and keeps the user on this step.
            if (chkAllowToRun.Checked && chkAllow.Checked)
            {
                using (FrmCredentials frmCred = new FrmCredentials())
                {
                    if (frmCred.ShowDialog(this.ParentForm) != DialogResult.OK)
                    {
                        chkAllowToRun.Checked = false;
                        return false;
                    }
                    // Read inside the using block, before the dialog is disposed.
                    credentials = frmCred.WindowsCredentials;
                }
                return true;
            }

            return true;
        }

        private void chkAllow_CheckedChanged(object sender, EventArgs e)
        {
            ChangeSheduleState();
        }

        private void ucSheduleEdit_ValueChanged(object sender, EventArgs e)
        {
            lblScheduleDescription.Rtf = TimeDescription;
        }

		protected virtual string  PrefixScheduleDescription
		{
			get
			{
				// Subclasses override this to change the bold leading phrase of the description.
				return DorbeVex.Common.Resources.TaskTime_PerformProtection;
			}
		}
		
        protected string  TimeDescription
		{
			get
			{
				// \b turns bold on and \b0 turns it off. The editor's value goes in through its
				// ToString, so a prefix P and a value V give {\rtf1 \b P V. \b0 }.
				return @"{\rtf1 \b " + 
					PrefixScheduleDescription + " " + 
					ucSheduleEdit.Value + 

					@". \b0 }";
			}
		}


		/// <summary>
		/// Установим/получим цвет заднего фона.
		/// </summary>
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
				// Passes the colour on to the schedule editor so it matches the step's background.
				ucSheduleEdit.BackColor = value;
			}
		}

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OnlineBackupSheduler));
            this.chkAllowToRun = new PictureCheckBox();
            this.lblScheduleDescription = new InfoBox();
            this.ucSheduleEdit = new ValsafenSheduleEdit();
            this.ucValidationSummary = new ValidationSummary();
            this.chkAllow = new PictureCheckBox();
            this.SuspendLayout();
            // 
            // chkAllowToRun
            // 
            resources.ApplyResources(this.chkAllowToRun, "chkAllowToRun");
            this.chkAllowToRun.Name = "chkAllowToRun";
            this.chkAllowToRun.ToolTip = null;
            // 
            // lblScheduleDescription
            // 
            this.lblScheduleDescription.AllowBold = false;
            this.lblScheduleDescription.BackColor = Color.AliceBlue;
            this.lblScheduleDescription.BorderColor = Color.Black;
            this.lblScheduleDescription.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this.lblScheduleDescription, "lblScheduleDescription");
            this.lblScheduleDescription.ForeColor = Color.Brown;
            this.lblScheduleDescription.InfoImage = null;
            this.lblScheduleDescription.Name = "lblScheduleDescription";
            this.lblScheduleDescription.Text = DorbeVex.Common.Resources.OnlineBackupStep3_Desc;
            this.lblScheduleDescription.TextMarginLeft = 80;
            // 
            // ucSheduleEdit
            // 
            resources.ApplyResources(this.ucSheduleEdit, "ucSheduleEdit");
            this.ucSheduleEdit.Name = "ucSheduleEdit";
            this.ucSheduleEdit.ValueChanged += new EventHandler(this.ucSheduleEdit_ValueChanged);
            // 
            // ucValidationSummary
            // 
            this.ucValidationSummary.ContainerControl = this;
            // 
            // chkAllow
            // 
            this.chkAllow.Checked = true;
            this.chkAllow.CheckState = CheckState.Checked;
            resources.ApplyResources(this.chkAllow, "chkAllow");
            this.chkAllow.Name = "chkAllow";
            this.chkAllow.ToolTip = null;
            this.chkAllow.CheckedChanged += new EventHandler(this.chkAllow_CheckedChanged);
            // 
            // OnlineBackupSheduler
            // 
            this.Controls.Add(this.chkAllow);
            this.Controls.Add(this.ucSheduleEdit);
            this.Controls.Add(this.chkAllowToRun);
            this.Controls.Add(this.lblScheduleDescription);
            this.Name = "OnlineBackupSheduler";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
