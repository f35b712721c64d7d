/*
 * A wizard step for a local backup where the user names a schedule, sets its run time and, in one
 * mode, can turn scheduling off. The mode field and the disable flag decide whether the checkbox
 * is visible, whether the schedule group is enabled and what the next button says. Name, checkbox
 * and mode changes all end in OnChangeButton, which raises ChangeButton so the hosting wizard can
 * update its button. LoadScheduler fills the step from an existing task. AllowNext checks
 * validation and asks before replacing a task that has the same name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

using DorbeVex.Common;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.UserControls;
using DorbeVex.Client.Library.UI.ValidatorControls;
using DorbeVex.Client.Library.UI.ValidatorControls.ConcreteConditions;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.Integration.Scheduler2;
using Task = Microsoft.Win32.TaskScheduler.Task;
using Trigger = Microsoft.Win32.TaskScheduler.Trigger;
using DorbeVex.Client.Library.TaskSheduler;
using VALSAFEN.Client.Core.Settings;
using BaseSheduleEdit = CalnoNo.TaskSheduler.BaseSheduleEdit;
using ValsafenSheduleEdit = CalnoNo.TaskSheduler.ValsafenSheduleEdit;

namespace DorbeVex.Client.Library.UI.OldWizards.Local
{
	internal class BackupTime : BaseWizardStep
	{
		public event ChangeButtonEventHandler ChangeButton;

		/// <summary>
		/// Holds the name last assigned through ScheduleName, so that in Edit mode AllowNext lets
		/// an unchanged name through without the existence check.
		/// </summary>
		private string _firstStringName = string.Empty;

		public BackupTime()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// Replaces at runtime the picture the designer loaded from resources with the
			// configured local backup image.
			pcbBackground.Image = new Bitmap(ApplicationSettings.LocalBackupBackgroundImage);
        }

		public TaskTimeBase GetTaskTime()
		{
			return ucSheduleEditTime.Value;
		}

		public void LoadScheduler(Task valsafenScheduler)
		{
			ScheduleName = valsafenScheduler.Name;

			// Only the first trigger is read, and any further triggers are ignored.
			Trigger valsafenTrigger = valsafenScheduler.Definition.Triggers[0];
			TaskTimeBase taskTime = TaskTimeBase.CreateTaskTime(valsafenTrigger);

			ucSheduleEditTime.Value = taskTime;

			// Refreshes the group's enabled state and the button after the name and time are
			// loaded.
			OnRunModeChenged();
		}

		/// <summary>
		/// Set all available controls colors to transparente
		/// 
		/// </summary>
		public virtual void SetTransparent()
		{
			// These styles let the control take a transparent back colour, and alpha 0 makes it
			// fully transparent.
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			this.BackColor = Color.FromArgb(0, 0, 0, 0);

			ucSheduleEditTime.SetTransparent();
		}
		/// <summary>
		/// OnChangeButton
		/// </summary>
		public virtual void OnChangeButton()
		{
			// With no subscriber, nothing is computed or raised.
			if(ChangeButton != null)
			{
				string nextCaption;
				bool nextEnabled;

				if(chkScheduled.Checked)
				{
					// With scheduling on, Next is enabled only for a non-empty name, so empty text
					// (Length 0) disables it. In Edit mode the caption becomes Save.
					nextEnabled = (ScheduleName.Length > 0);

					if(_shedulerEditMode == ShedulerMode.Edit)
						nextCaption = Resources.Buttons_Save;
					else
						nextCaption = Resources.Buttons_Next;
				}
				else
				{
					// With scheduling off, the name does not matter, so Next is always enabled.
					nextEnabled = (true);
					nextCaption = Resources.Buttons_Next;
				}

				ChangeButtonEventArgs ce = new ChangeButtonEventArgs(nextCaption, nextEnabled, true);

				ChangeButton(this, ce);
			}
		}

		#region Handlers

		/// <summary>
		/// To allowing Next Page;
		/// </summary>
		public override bool AllowNext()
		{
			// Failed validation stops the step before any task lookup is made.
			if(!ucValidationSummary.IsValid())
				return false;
			// In Edit mode, keeping the loaded name skips the existence check.
			if((_shedulerEditMode == ShedulerMode.Edit) && ScheduleName == _firstStringName)
				return true;
			// If a local backup task already has this name, the user must confirm the replacement,
			// and any answer other than OK keeps the wizard on this step.
			if(TaskService.ExistLocalBackupTasksName(ScheduleName))
			{
				DialogResult result = ElriVia.Show(this.ParentForm, string.Format(Resources.MB_EditTask_Replace, ScheduleName), 
					Resources.MB_EditTask_TaskExists, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

				if(result != DialogResult.OK)
					return false;
			}
			return true;
		}
		/// <summary>
		/// txtScheduleName_TextChanged
		/// </summary>
		private void txtScheduleName_TextChanged(object sender, System.EventArgs e)
		{
			OnScheduleNameChenged();
		}
		/// <summary>
		/// OnScheduleNameChenged
		/// </summary>
		protected virtual void OnScheduleNameChenged()
		{
			OnChangeButton();
		}
		/// <summary>
		/// When RunMode is cahnged
		/// </summary>
		protected virtual void OnRunModeChenged()
		{
			// The group is disabled only while the disable flag is set.
			grpSchedule.Enabled = !_disableSchedule;
			OnChangeButton();
		}
		/// <summary>
		/// chkScheduled_CheckedChanged
		/// </summary>
		private void chkScheduled_CheckedChanged(object sender, System.EventArgs e)
		{
			// Outside Create_AllowDisable, where the checkbox is hidden, it never disables the
			// schedule, even when it is unchecked. This keeps the group editable in Create and Edit.
			_disableSchedule = (_shedulerEditMode == ShedulerMode.Create_AllowDisable && !chkScheduled.Checked);

			OnRunModeChenged();
		}

		#endregion

		#region Properties

        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ScheduleName
		{
			get
			{
				return txtScheduleName.Text;
			}
			set
			{
				// The setter also records the name as the original, while typing changes only the
				// text box.
				_firstStringName = value;
				txtScheduleName.Text = value;
			}
		}

		[Browsable(false)]
		public bool DisableSchedule
		{
			get
			{
				// Outside Create_AllowDisable, this reports false even if the field is true.
				if(_shedulerEditMode != ShedulerMode.Create_AllowDisable)
					return false;
				return _disableSchedule;
			}
			set
			{
				_disableSchedule = value;
				// Setting true in another mode switches to Create_AllowDisable, which shows the
				// checkbox. Setting false there stores the field and returns without touching the
				// controls.
				if(_shedulerEditMode != ShedulerMode.Create_AllowDisable)
				{
					if(_disableSchedule) 
						ShedulerEditMode = ShedulerMode.Create_AllowDisable;
					else 
						return;
				}
				chkScheduled.Checked = !_disableSchedule;
				OnRunModeChenged();
			}
		}

		public enum ShedulerMode
		{
			Create_AllowDisable,
			Create,
			Edit,
		}

		public ShedulerMode ShedulerEditMode
		{
			get { return _shedulerEditMode; }
			set
			{
				// Create and Edit clear the disable flag, hide the checkbox and retitle the group.
				// Create_AllowDisable keeps the flag, shows the checkbox and leaves the title as
				// it was.
				_shedulerEditMode = value;

				switch (_shedulerEditMode)
				{
					case ShedulerMode.Create_AllowDisable:
						chkScheduled.Visible = true;
						break;
					case ShedulerMode.Create:
						_disableSchedule = false;
						chkScheduled.Visible = false;
						grpSchedule.Text = Resources.CreateSchedule;
						break;
					case ShedulerMode.Edit:
						_disableSchedule = false;
						chkScheduled.Visible = false;
						grpSchedule.Text = Resources.EditSchedule;
						break;
					default:
						throw new NotSupportedException();
				}
				OnRunModeChenged();
			}
		}

		/// <summary>
		/// Get or set the text foreground. Overrides Control.ForeColor to set label colors.
		/// </summary>
		/// <value>Color: Gets or sets the text foreground.</value>
		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set
			{
				// Pushes the colour to the child controls that show text, so they match this
				// control.
				base.ForeColor = value;

				ucSheduleEditTime.ForeColor = value;
				txtScheduleName.ForeColor = value;
				lblSheduleName.ForeColor = value;
				chkScheduled.ForeColor = value;
			}
		} 

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BackupTime));
			this.grpSchedule = new System.Windows.Forms.GroupBox();
			this.ucSheduleEditTime = new ValsafenSheduleEdit();
			this.txtScheduleName = new DorbeVex.Client.Library.UI.ValidatorControls.ValidatedTextBox();
			this.condSchedulerNameInput = new DorbeVex.Client.Library.UI.ValidatorControls.ConcreteConditions.SchedulerNameInputCondition();
			this.condSchedulerNameValidate = new DorbeVex.Client.Library.UI.ValidatorControls.ConcreteConditions.SchedulerNameValidateCondition();
			this.lblSheduleName = new System.Windows.Forms.Label();
			this.pcbBackground = new System.Windows.Forms.PictureBox();
			this.chkScheduled = new System.Windows.Forms.CheckBox();
			this.ucValidationSummary = new DorbeVex.Client.Library.UI.ValidatorControls.ValidationSummary();
			this.grpSchedule.SuspendLayout();
			this.pcbBackground.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpSchedule
			// 
			this.grpSchedule.AccessibleDescription = resources.GetString("grpSchedule.AccessibleDescription");
			this.grpSchedule.AccessibleName = resources.GetString("grpSchedule.AccessibleName");
			this.grpSchedule.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("grpSchedule.Anchor")));
			this.grpSchedule.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("grpSchedule.BackgroundImage")));
			this.grpSchedule.Controls.Add(this.ucSheduleEditTime);
			this.grpSchedule.Controls.Add(this.txtScheduleName);
			this.grpSchedule.Controls.Add(this.lblSheduleName);
			this.grpSchedule.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("grpSchedule.Dock")));
			this.grpSchedule.Enabled = ((bool)(resources.GetObject("grpSchedule.Enabled")));
			this.grpSchedule.Font = ((System.Drawing.Font)(resources.GetObject("grpSchedule.Font")));
			this.grpSchedule.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("grpSchedule.ImeMode")));
			this.grpSchedule.Location = ((System.Drawing.Point)(resources.GetObject("grpSchedule.Location")));
			this.grpSchedule.Name = "grpSchedule";
			this.grpSchedule.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("grpSchedule.RightToLeft")));
			this.grpSchedule.Size = ((System.Drawing.Size)(resources.GetObject("grpSchedule.Size")));
			this.grpSchedule.TabIndex = ((int)(resources.GetObject("grpSchedule.TabIndex")));
			this.grpSchedule.TabStop = false;
			this.grpSchedule.Text = resources.GetString("grpSchedule.Text");
			this.grpSchedule.Visible = ((bool)(resources.GetObject("grpSchedule.Visible")));
			// 
			// ucSheduleEditTime
			// 
			this.ucSheduleEditTime.AccessibleDescription = resources.GetString("ucSheduleEditTime.AccessibleDescription");
			this.ucSheduleEditTime.AccessibleName = resources.GetString("ucSheduleEditTime.AccessibleName");
			this.ucSheduleEditTime.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ucSheduleEditTime.Anchor")));
			this.ucSheduleEditTime.AutoScroll = ((bool)(resources.GetObject("ucSheduleEditTime.AutoScroll")));
			this.ucSheduleEditTime.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("ucSheduleEditTime.AutoScrollMargin")));
			this.ucSheduleEditTime.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("ucSheduleEditTime.AutoScrollMinSize")));
			this.ucSheduleEditTime.BackColor = System.Drawing.SystemColors.Control;
			this.ucSheduleEditTime.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ucSheduleEditTime.BackgroundImage")));
			this.ucSheduleEditTime.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ucSheduleEditTime.Dock")));
			this.ucSheduleEditTime.Enabled = ((bool)(resources.GetObject("ucSheduleEditTime.Enabled")));
			this.ucSheduleEditTime.Font = ((System.Drawing.Font)(resources.GetObject("ucSheduleEditTime.Font")));
			this.ucSheduleEditTime.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ucSheduleEditTime.ImeMode")));
			this.ucSheduleEditTime.Location = ((System.Drawing.Point)(resources.GetObject("ucSheduleEditTime.Location")));
			this.ucSheduleEditTime.Name = "ucSheduleEditTime";
			this.ucSheduleEditTime.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ucSheduleEditTime.RightToLeft")));
			this.ucSheduleEditTime.Size = ((System.Drawing.Size)(resources.GetObject("ucSheduleEditTime.Size")));
			this.ucSheduleEditTime.TabIndex = ((int)(resources.GetObject("ucSheduleEditTime.TabIndex")));
			this.ucSheduleEditTime.Visible = ((bool)(resources.GetObject("ucSheduleEditTime.Visible")));
			// 
			// txtScheduleName
			// 
			this.txtScheduleName.AccessibleDescription = resources.GetString("txtScheduleName.AccessibleDescription");
			this.txtScheduleName.AccessibleName = resources.GetString("txtScheduleName.AccessibleName");
			this.txtScheduleName.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("txtScheduleName.Anchor")));
			this.txtScheduleName.AutoScroll = ((bool)(resources.GetObject("txtScheduleName.AutoScroll")));
			this.txtScheduleName.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("txtScheduleName.AutoScrollMargin")));
			this.txtScheduleName.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("txtScheduleName.AutoScrollMinSize")));
			this.txtScheduleName.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("txtScheduleName.BackgroundImage")));
			this.txtScheduleName.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("txtScheduleName.Dock")));
			this.txtScheduleName.Enabled = ((bool)(resources.GetObject("txtScheduleName.Enabled")));
			this.txtScheduleName.Font = ((System.Drawing.Font)(resources.GetObject("txtScheduleName.Font")));
			this.txtScheduleName.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("txtScheduleName.ImeMode")));
			this.txtScheduleName.InputCondition = this.condSchedulerNameInput;
			this.txtScheduleName.Location = ((System.Drawing.Point)(resources.GetObject("txtScheduleName.Location")));
			this.txtScheduleName.Name = "txtScheduleName";
			this.txtScheduleName.PasswordChar = '\0';
			this.txtScheduleName.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("txtScheduleName.RightToLeft")));
			this.txtScheduleName.Size = ((System.Drawing.Size)(resources.GetObject("txtScheduleName.Size")));
			this.txtScheduleName.TabIndex = ((int)(resources.GetObject("txtScheduleName.TabIndex")));
			this.txtScheduleName.ValidatingCondition = this.condSchedulerNameValidate;
			this.txtScheduleName.ValidatingName = resources.GetString("txtScheduleName.ValidatingName");
			this.txtScheduleName.Visible = ((bool)(resources.GetObject("txtScheduleName.Visible")));
			this.txtScheduleName.TextChanged += new System.EventHandler(this.txtScheduleName_TextChanged);
			// 
			// condSchedulerNameInput
			// 
			this.condSchedulerNameInput.CustomError = resources.GetString("condSchedulerNameInput.CustomError");
			// 
			// condSchedulerNameValidate
			// 
			this.condSchedulerNameValidate.CustomError = resources.GetString("condSchedulerNameValidate.CustomError");
			// 
			// lblSheduleName
			// 
			this.lblSheduleName.AccessibleDescription = resources.GetString("lblSheduleName.AccessibleDescription");
			this.lblSheduleName.AccessibleName = resources.GetString("lblSheduleName.AccessibleName");
			this.lblSheduleName.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblSheduleName.Anchor")));
			this.lblSheduleName.AutoSize = ((bool)(resources.GetObject("lblSheduleName.AutoSize")));
			this.lblSheduleName.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblSheduleName.Dock")));
			this.lblSheduleName.Enabled = ((bool)(resources.GetObject("lblSheduleName.Enabled")));
			this.lblSheduleName.Font = ((System.Drawing.Font)(resources.GetObject("lblSheduleName.Font")));
			this.lblSheduleName.Image = ((System.Drawing.Image)(resources.GetObject("lblSheduleName.Image")));
			this.lblSheduleName.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblSheduleName.ImageAlign")));
			this.lblSheduleName.ImageIndex = ((int)(resources.GetObject("lblSheduleName.ImageIndex")));
			this.lblSheduleName.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblSheduleName.ImeMode")));
			this.lblSheduleName.Location = ((System.Drawing.Point)(resources.GetObject("lblSheduleName.Location")));
			this.lblSheduleName.Name = "lblSheduleName";
			this.lblSheduleName.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblSheduleName.RightToLeft")));
			this.lblSheduleName.Size = ((System.Drawing.Size)(resources.GetObject("lblSheduleName.Size")));
			this.lblSheduleName.TabIndex = ((int)(resources.GetObject("lblSheduleName.TabIndex")));
			this.lblSheduleName.Text = resources.GetString("lblSheduleName.Text");
			this.lblSheduleName.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblSheduleName.TextAlign")));
			this.lblSheduleName.Visible = ((bool)(resources.GetObject("lblSheduleName.Visible")));
			// 
			// pcbBackground
			// 
			this.pcbBackground.AccessibleDescription = resources.GetString("pcbBackground.AccessibleDescription");
			this.pcbBackground.AccessibleName = resources.GetString("pcbBackground.AccessibleName");
			this.pcbBackground.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pcbBackground.Anchor")));
			this.pcbBackground.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pcbBackground.BackgroundImage")));
			this.pcbBackground.Controls.Add(this.chkScheduled);
			this.pcbBackground.Controls.Add(this.grpSchedule);
			this.pcbBackground.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pcbBackground.Dock")));
			this.pcbBackground.Enabled = ((bool)(resources.GetObject("pcbBackground.Enabled")));
			this.pcbBackground.Font = ((System.Drawing.Font)(resources.GetObject("pcbBackground.Font")));
			this.pcbBackground.Image = ((System.Drawing.Image)(resources.GetObject("pcbBackground.Image")));
			this.pcbBackground.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pcbBackground.ImeMode")));
			this.pcbBackground.Location = ((System.Drawing.Point)(resources.GetObject("pcbBackground.Location")));
			this.pcbBackground.Name = "pcbBackground";
			this.pcbBackground.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pcbBackground.RightToLeft")));
			this.pcbBackground.Size = ((System.Drawing.Size)(resources.GetObject("pcbBackground.Size")));
			this.pcbBackground.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("pcbBackground.SizeMode")));
			this.pcbBackground.TabIndex = ((int)(resources.GetObject("pcbBackground.TabIndex")));
			this.pcbBackground.TabStop = false;
			this.pcbBackground.Text = resources.GetString("pcbBackground.Text");
			this.pcbBackground.Visible = ((bool)(resources.GetObject("pcbBackground.Visible")));
			// 
			// chkScheduled
			// 
			this.chkScheduled.AccessibleDescription = resources.GetString("chkScheduled.AccessibleDescription");
			this.chkScheduled.AccessibleName = resources.GetString("chkScheduled.AccessibleName");
			this.chkScheduled.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("chkScheduled.Anchor")));
			this.chkScheduled.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("chkScheduled.Appearance")));
			this.chkScheduled.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("chkScheduled.BackgroundImage")));
			this.chkScheduled.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("chkScheduled.CheckAlign")));
			this.chkScheduled.Checked = true;
			this.chkScheduled.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkScheduled.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("chkScheduled.Dock")));
			this.chkScheduled.Enabled = ((bool)(resources.GetObject("chkScheduled.Enabled")));
			this.chkScheduled.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("chkScheduled.FlatStyle")));
			this.chkScheduled.Font = ((System.Drawing.Font)(resources.GetObject("chkScheduled.Font")));
			this.chkScheduled.Image = ((System.Drawing.Image)(resources.GetObject("chkScheduled.Image")));
			this.chkScheduled.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("chkScheduled.ImageAlign")));
			this.chkScheduled.ImageIndex = ((int)(resources.GetObject("chkScheduled.ImageIndex")));
			this.chkScheduled.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("chkScheduled.ImeMode")));
			this.chkScheduled.Location = ((System.Drawing.Point)(resources.GetObject("chkScheduled.Location")));
			this.chkScheduled.Name = "chkScheduled";
			this.chkScheduled.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("chkScheduled.RightToLeft")));
			this.chkScheduled.Size = ((System.Drawing.Size)(resources.GetObject("chkScheduled.Size")));
			this.chkScheduled.TabIndex = ((int)(resources.GetObject("chkScheduled.TabIndex")));
			this.chkScheduled.Text = resources.GetString("chkScheduled.Text");
			this.chkScheduled.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("chkScheduled.TextAlign")));
			this.chkScheduled.Visible = ((bool)(resources.GetObject("chkScheduled.Visible")));
			this.chkScheduled.CheckedChanged += new System.EventHandler(this.chkScheduled_CheckedChanged);
			// 
			// ucValidationSummary
			// 
			this.ucValidationSummary.ContainerControl = this;
			// 
			// BackupTime
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.pcbBackground);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "BackupTime";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.grpSchedule.ResumeLayout(false);
			this.pcbBackground.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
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

		#region Local variabes

		private bool _disableSchedule;
		private ShedulerMode _shedulerEditMode;
		private ValidationSummary ucValidationSummary;  
		private SchedulerNameInputCondition condSchedulerNameInput;
		private SchedulerNameValidateCondition condSchedulerNameValidate;
		/// <summary>
		/// Declared as the base edit type, though InitializeComponent creates the Valsafen variant.
		/// </summary>
		private BaseSheduleEdit ucSheduleEditTime;
		private ValidatedTextBox txtScheduleName; 
		private System.Windows.Forms.Label lblSheduleName;
		private System.Windows.Forms.GroupBox grpSchedule;
		private System.Windows.Forms.PictureBox pcbBackground;
		private CheckBox chkScheduled;
		private System.ComponentModel.Container components;

		#endregion
	}
}
