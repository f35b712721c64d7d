using System;

using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

using AxLocalBackupLib;
using System.IO;
using DorbeVex.Common;
using DorbeVex.LocalBackup;
using VALSAFEN.Integration.Scheduler2;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using Task = Microsoft.Win32.TaskScheduler.Task;
using ExecAction = Microsoft.Win32.TaskScheduler.ExecAction;
using DorbeVex.Client.Library.TaskSheduler;

using System.Diagnostics;

namespace DorbeVex.Client.Library.UI.OldWizards.Local
{
	/// <summary>
	/// Container of the local backup and restore wizard.
	/// </summary>
	public class LocalBackupWizard : System.Windows.Forms.UserControl
	{
		#region enums
		/// <summary>
		/// Describe where we call - from home page or from schedule management page?
		/// </summary>
		private enum StartEnum
		{
			/// <summary>
			/// Called from we from home page
			/// </summary>
			FromWizard,
			/// <summary>
			/// Called from we from schedule management
			/// </summary>
			FromManage
		}

		/// <summary>
		/// Describe enum for current shown user control
		/// </summary>
		private enum StepControlEnum
		{
			/// <summary>
			/// AxAxLocalBackup
			/// </summary>
			LocalBackup,
			/// <summary>
			/// ucBackupTime control
			/// </summary>
			Schedule,
			/// <summary>
			/// ucScheduleManage control
			/// </summary>
			ManageSchedule,
			/// <summary>
			/// ucBackupTime for editing existing task
			/// </summary>
			EditSchedule,
			/// <summary>
			/// AxAxLocalBackup for editing existing task
			/// </summary>
			EditFileSet,
			/// <summary>
			/// ucLocalWizardSummary control
			/// </summary>
			Summary,
			/// <summary>
			/// AddModifyFileExclusionFilters embedded wizard page 
			/// </summary>
			AddModifyFileExclusionFilters,
			/// <summary>
			/// AdvancedBackupSettings embedded wizard page
			/// </summary>
			MiscBackupSettings
		}
		#endregion

		#region Events
		/// <summary>
		/// Ocuurs when "back button" need to be focused
		/// </summary>
		public event EventHandler BackButtonFocus;
		/// <summary>
		/// occurs when back button need to change own visible/enable properties
		/// </summary>
		public event ChangeButtonEventHandler ChangeBackButton;
		/// <summary>
		/// Ocuurs when "cancel button" need change visible/enable properties
		/// </summary>
		public event ChangeButtonEventHandler ChangeCancelButton;
		/// <summary>
		/// Occurs when "next button" casption have to be changed
		/// </summary>
		public event ChangeButtonEventHandler ChangeNextButton;
		/// <summary>
		///  Explicit exit
		/// </summary>
		public event EventHandler Exit;
		/// <summary>
		///  Occurs when "next button" need to be focused
		/// </summary>
		public event EventHandler NextButtonFocus;
		/// <summary>
		///  Occurs when the current wizard page has changed
		/// </summary>
		public event WizardPageChangedHandler WizardPageChanged;
        /// <summary>
        /// Occurs when the current embedded wizard control has changed
        /// </summary>
        public event WizardPageControlChangedHandler WizardPageControlChanged;
		#endregion
		
		#region Fields

		private string _defaultScheduledTaskName = string.Empty;
		private bool _loadEditWizardStepFromExternalCode;
		private Task _editScheduler;
		private bool _isBackupMode = true;

        /// <summary>
        /// Opened wizard page in  AxLocalBackup ActiveX control  
        /// </summary>
        private WizardPages _nextPage;

		private StartEnum _startControl;
		/// <summary>
		/// Describes how user control have appeared
		/// </summary>
		private StartEnum StartValue 
		{
			get 
			{
				return this._startControl;
			}
			set 
			{
				this._startControl = value;
			}
		}

		private StepControlEnum _stepControl;
		/// <summary>
		/// Describes what the user control is being displayed
		/// </summary>
		private StepControlEnum StepControlValue 
		{
			get 
			{
				return this._stepControl;
			}
			set 
			{
				// Setting this property is not a plain store: it swaps the visible child control
				// and raises button and page events, so assigning it has side effects and the
				// order relative to other calls matters.
				this._stepControl = value;
				switch (this._stepControl) 
				{
					case StepControlEnum.LocalBackup:
					case StepControlEnum.EditFileSet:
					case StepControlEnum.AddModifyFileExclusionFilters:
					case StepControlEnum.MiscBackupSettings:
						this.ucBackupTime.Visible = false;
						this.AxLocalBackup.Show();
						this.ucScheduleSet.Visible = false;
						this.ucBackupSummary.Visible = false;
						// The exclusion filters and misc settings pages are hosted inside the
						// ActiveX control, so only the Next caption changes; the plain LocalBackup
						// step leaves button state to the control's own events.
						if(this._stepControl == StepControlEnum.AddModifyFileExclusionFilters || this._stepControl == StepControlEnum.MiscBackupSettings)
                        {
							OnChangeNextButton(new ChangeButtonEventArgs("Save", true, true));
						} else if (this._stepControl == StepControlEnum.EditFileSet) 
						{
							OnChangeNextButton(new ChangeButtonEventArgs("Finish", true, true));
						}

						break;
					case StepControlEnum.Schedule:
					case StepControlEnum.EditSchedule:
						this.ucBackupTime.Visible = true;
                        this.ucBackupTime.OnChangeButton();    
						this.AxLocalBackup.Hide();
						this.ucScheduleSet.Visible = false;
						this.ucBackupSummary.Visible = false;
						// The default name is filled in only for a new schedule and only while the
						// name box is empty, so a name the user typed is kept.
						if (this._stepControl == StepControlEnum.Schedule) 
						if (this.ucBackupTime.ScheduleName == String.Empty)
						    this.ucBackupTime.ScheduleName = this._defaultScheduledTaskName;
						if (this._stepControl == StepControlEnum.EditSchedule)
						{
							OnWizardPageChanged(new WizardPageChangedEventArgs(WizardPages.EditScedulePage));
							OnChangeNextButton(new ChangeButtonEventArgs("Finish",true, true));
						}
						else
						{
							OnWizardPageChanged(new WizardPageChangedEventArgs(WizardPages.BackupSchedulePage));
							OnChangeNextButton(new ChangeButtonEventArgs("Next", true, true));
						}
						break;
					case StepControlEnum.ManageSchedule:
						this.ucBackupTime.Visible = false;
						ucScheduleSet.LoadData();
						this.AxLocalBackup.Hide();
						this.ucScheduleSet.Visible = true;
						this.ucBackupSummary.Visible = false;
						
						// A null caption keeps the current caption text; Next is hidden and
						// disabled because the schedule list uses its own buttons.
						OnChangeBackButton(new ChangeButtonEventArgs((String)null,true, true));
						OnChangeNextButton(new ChangeButtonEventArgs((string)null ,false, false));

						OnWizardPageChanged(new WizardPageChangedEventArgs(WizardPages.BackupManageSchedules));
						// Entering the manage page marks the rest of the flow as started from
						// schedule management, which changes how Back and the summary result
						// behave.
						StartValue = StartEnum.FromManage;
						break;
					case StepControlEnum.Summary:
						this.ucBackupTime.Visible = false;
						this.AxLocalBackup.Hide();
						this.ucScheduleSet.Visible = false;
						// Not running now is allowed only when a schedule is created; without a
						// schedule the backup has to run now to do anything.
						ucBackupSummary.AllowNotRunNow = ! this.ucBackupTime.DisableSchedule;
						switch(StartValue)
						{
							case StartEnum.FromWizard:
                                ucBackupSummary.GetResultType = BackupSummary.ResultType.GoToHomePage;
								break;
							case StartEnum.FromManage:
                                ucBackupSummary.GetResultType = BackupSummary.ResultType.GoToManageShedule;
								break;
							default:
								// StartEnum has only the two handled values, so this is reached
								// only if the enum gains a member without a matching case.
								throw new NotSupportedException();
						}
						// A null task time tells the summary that no schedule will be created.
						ucBackupSummary.LoadData(this.AxLocalBackup.GetFolderList(), this.AxLocalBackup.GetFilelist(), this.AxLocalBackup.GetIsIncremental(), this.AxLocalBackup.GetBackupName(), (this.ucBackupTime.DisableSchedule) ? null : this.ucBackupTime.GetTaskTime());
						this.ucBackupSummary.Visible = true;
						OnChangeNextButton(new ChangeButtonEventArgs("Finish",true, true));
						OnWizardPageChanged(new WizardPageChangedEventArgs(WizardPages.SummaryPage));
						break;
					default :
						// Unknown values still store the new step but change no controls.
						return;
				}
			}
		}

		/// <summary>
		/// Contains path to backup handler (extern process)
		/// </summary>
		public string BackupRunnerPath
		{
			get
			{
				return this.AxLocalBackup.BackupRunner;
			}
		}

		/// <summary>
		/// Direct access to AxLocalBackup
		/// </summary>
		private AxLocalBackupLib.AxAxLocalBackup AxLocalBackup
		{
			get 
			{
				return this.ucAxAxLocalBackup;
			}
		}

		/// <summary>
		/// Enumerator that describes mode of exit. Used after finishing backup settings procedure
		/// </summary>
		public BackupSummary.ResultType GetResultType
		{
			get
			{
				return this.ucBackupSummary.GetResultType;
			}
		}

		/// <summary>
		/// Overrides foreground color of current control and all child-controls of "LocalBackup Group"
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
				
				this.ucBackupTime.ForeColor = value;
				this.ucScheduleSet.ForeColor = value;
				this.ucAxAxLocalBackup.ForeColor = value;
				this.ucBackupSummary.ForeColor = value;
				
			}
		}

		/// <summary>
		/// flag indicates if LocalBackWizard is canceled
		/// </summary>
		private bool isLocalBackupContainerCancelled = false;
		#endregion

		#region Ctor
		public LocalBackupWizard()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#endregion

		#region Functions
		#region public
        /// <summary>
        /// Show restore UI. This method instructs the control to display the volume selection and 
        /// backup set selection UI.
        /// </summary>
		public void LoadRestoreUI()
		{
			this._isBackupMode = false;
			// The step is set before StartValue, so the setter runs with the previous StartValue;
			// none of the LocalBackup step code reads it, so the order is harmless here.
			this.StepControlValue = StepControlEnum.LocalBackup;
			this.StartValue = StartEnum.FromWizard;

            string resultLog = "Call AxLocalBackup.ShowRestoreUI()";
            System.SysLog.Info(resultLog);


			this.AxLocalBackup.ShowRestoreUI();
		}

		/// <summary>
        /// Show restore file UI. This method instructs the control to display the volume selection and 
        /// file selection UI.
		/// </summary>
		/// <param name="backupFileName">name of backup set with contain target file</param>
		public void LoadRestoreFileUI(String backupFileName)
		{
			this._isBackupMode = false;
			this.StepControlValue = StepControlEnum.LocalBackup;
			this.StartValue = StartEnum.FromWizard;

            string resultLog = "Call AxLocalBackup.ShowRestoreFileUI({0})";
            System.SysLog.Info(resultLog, backupFileName);

			this.AxLocalBackup.ShowRestoreFileUI(backupFileName);
		}

        /// <summary>
        /// Show backup UI. This method instructs control to display the volume selection UI
        /// </summary>
		public void LoadBackupUI()
		{
			this._isBackupMode = true;
			// The schedule fields are reset here because the same BackupTime control is reused by
			// every run of the wizard and by the edit paths.
			this.ucBackupTime.ScheduleName = string.Empty;
			this.ucBackupTime.ShedulerEditMode =
				BackupTime.ShedulerMode.Create_AllowDisable;
			this.ucBackupTime.DisableSchedule = false;

			this.StepControlValue = StepControlEnum.LocalBackup;
			this.StartValue = StartEnum.FromWizard;

            string resultLog = "Call AxLocalBackup.ShowBackupUI()";
            System.SysLog.Info(resultLog);

			this.AxLocalBackup.ShowBackupUI();
		}

		/// <summary>
		/// Show UI to edit existed schedule
		/// </summary>
		/// <param name="task">existed shedule</param>
		public void LoadEditSchedule(Task task)
		{
			this.EditLocalBackupSchedule(task);
			// The flag is set after the edit step is shown; it makes Back and Finish raise Exit
			// instead of returning to the schedule list, because the caller opened the editor
			// directly.
			this._loadEditWizardStepFromExternalCode = true;
		}

        /// <summary>
        /// Show UI to edit existed backup set
        /// </summary>
        /// <param name="task">existed task</param>
        /// <param name="fileName">existed backup set</param>
        public void LoadEditBackupSet(Task task, string fileName) 
        {
			// _editScheduler must be set before EditLocalBackupFileSet, because BackupFinished
			// reads its name and first trigger when the edited set is saved.
			this._editScheduler = task;
            this.EditLocalBackupFileSet(fileName);
			this._loadEditWizardStepFromExternalCode = true;
        }

		/// <summary>
		/// Cancel all backup settings
		/// </summary>
		public void Cancel()
		{
			if (this.isLocalBackupContainerCancelled == false)
			{
                // The flag is set before calling into the ActiveX control because Cancel on the
                // control can raise events that call back here; later calls do nothing, so the
                // control is cancelled, disposed and Exit raised at most once.
                isLocalBackupContainerCancelled = true; // protects from reentrant calls from ActiveX control
				this.AxLocalBackup.Cancel();
				// After this Dispose the embedded control must not be used again by this wizard
				// instance.
				this.AxLocalBackup.Dispose();
				OnExit();
			}
		}

		/// <summary>
		/// Emulate the back button
		/// </summary>
		public void Back()
		{
			switch(this.StepControlValue)
			{
				case StepControlEnum.EditSchedule:
				case StepControlEnum.EditFileSet:
					// The control is cancelled before leaving, so no half-edited state stays open
					// in it.
					this.AxLocalBackup.Cancel();
                    if (this._loadEditWizardStepFromExternalCode)
                    {                    
                        OnExit();
                    }
                    else
                    {
                        this.StepControlValue = StepControlEnum.ManageSchedule;
                    }
					break;
                case StepControlEnum.MiscBackupSettings:
                case StepControlEnum.AddModifyFileExclusionFilters:
                    // Button index 0 is the control's Cancel button; on these embedded pages it
                    // closes the page instead of the wizard.
                    this.ClickControlButton(0);
					break;
				case StepControlEnum.Summary:
					if (StartValue == StartEnum.FromManage)
					{
						this.StepControlValue = StepControlEnum.LocalBackup;
						// The control is shown before the page is asked for so it is visible when
						// the schedule-setting page returns.
						this.AxLocalBackup.ShowAfterScheduleSettingUI(0);
					}
					else 
					{
						this.StepControlValue = StepControlEnum.Schedule;
					}
					break;
				case StepControlEnum.Schedule:
					if (this.StartValue == StartEnum.FromManage) 
					{
						if (this._loadEditWizardStepFromExternalCode)
						{
							OnExit();
						}
						else
						{
							this.StepControlValue = StepControlEnum.ManageSchedule;
						}
					} 
					else 
					{
						this.StepControlValue = StepControlEnum.LocalBackup;
						this.AxLocalBackup.ShowAfterScheduleSettingUI(0);
					}
					break;
				case StepControlEnum.ManageSchedule:
					this.LoadBackupUI();
					break;
				case StepControlEnum.LocalBackup:
					// _nextPage is the last page reported through OnWizardPageChanged and decides
					// whether Back leaves the wizard or goes back inside the control.
					switch(this._nextPage)
					{
						case WizardPages.BackupTypePage:		// "Create new backup set" link
							this.ucAxAxLocalBackup.Cancel();
							if (this.StartValue == StartEnum.FromManage)
							{
								this.StepControlValue = StepControlEnum.Schedule;
							}
							else
							{
								OnExit();
							}
							break;
						case WizardPages.RestoreLocationPage:	// "Back 2" button in "Restore" form
							OnExit();
							break;
						default:
							// Index 1 is the control's own Back button, which moves back within
							// its pages.
							this.ClickControlButton(1);
							break;
					}
					break;
			}
			// Runs after every branch, including those that raised Exit.
			OnBackButtonFocus();
		}

		/// <summary>
		/// Emulate the next button
		/// </summary>
		public void Next()
		{
			switch(this.StepControlValue)
			{
				case StepControlEnum.Schedule:
					// verify validity of form
					if (! this.ucBackupTime.AllowNext())
						return;
					// Only a schedule created from the manage page picks its file set after the
					// schedule; from the home wizard the file set was chosen first, so the summary
					// comes next.
					if (this.ucBackupTime.ShedulerEditMode == BackupTime.ShedulerMode.Create)
					{
						this.StepControlValue = StepControlEnum.LocalBackup;
						this.AxLocalBackup.ShowManagedBackupUI(this.ucBackupTime.ScheduleName);
					}
					else 
					{
						this.StepControlValue = StepControlEnum.Summary;
					}
					break;
				case StepControlEnum.Summary:
					// When there is no schedule and no immediate run, nothing is saved, so Finish
					// does nothing.
					if (!this.ucBackupTime.DisableSchedule || this.ucBackupSummary.RunBackupNow)
					{
						// Saving makes the control finish and raise BackupFinished, where the task
						// is created and run.
						this.AxLocalBackup.SaveScheduledFileset();
					}
					break;
				case StepControlEnum.EditSchedule:
					// verify validity
					if (! this.ucBackupTime.AllowNext())
						return;

					Scheduler _scheduler = new Scheduler();
					try 
					{
						// The old task is deleted before the new one is saved; if saving fails it is
						// put back, so the existing schedule is kept, and the user is told.
						_scheduler.DeleteTask(_editScheduler.Name);
						// This reloads the mode and file name from the old task's parameters
						// because the new task is built from those fields.
						SetDefaultScheduledTaskName(((ExecAction)_editScheduler.Definition.Actions[0]).Arguments);
						Task task = TaskService.SaveTaskLocalBackup(this.ucBackupTime.GetTaskTime(), this.ucBackupTime.ScheduleName, this.AxLocalBackup.BackupRunner, _pwcsBackupMode, _pwcsFileName, false);
						if (task == null)
						{
							TaskService.SaveTaskLocalBackup(TaskTimeBase.CreateTaskTime(_editScheduler.Definition.Triggers[0]), _editScheduler.Name, this.AxLocalBackup.BackupRunner, _pwcsBackupMode, _pwcsFileName, false);
							MessageBox.Show(this, "Unable to create schedule task", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
						_editScheduler = null;
						this.StepControlValue = StepControlEnum.ManageSchedule;
					}
					finally
					{
						// _scheduler is always assigned above, so this check always passes.
						if (_scheduler != null)
							_scheduler.Dispose();
					}
					break;
				case StepControlEnum.EditFileSet:
					DialogResult result = MessageBox.Show(this.ParentForm, "The sheduler task will be re-written. Ok?", "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
					if (result == DialogResult.OK)
					{
						// Index 2 is the control's Next/Finish button; the task itself is
						// rewritten when BackupFinished arrives.
						ClickControlButton(2);       // Finish click
					}
					// will be rewritten in LocalBackup_BackupFinished
					break;
				default:
					ClickControlButton(2);
					break;
			}
			OnNextButtonFocus();
		}

		/// <summary>
		/// change background color of child-controls
		/// </summary>
		public virtual void SetTransparent()
		{
			this.ucBackupTime.SetTransparent();
		}

		/// <summary>
		/// Shows the "File Selection Options" page in the current wizard
		/// </summary>
		public void ShowAddModifyFileExclusionFilters()
		{
			this.AxLocalBackup.ShowAddModifyFileExclusionFilters();
			this.StepControlValue =StepControlEnum.AddModifyFileExclusionFilters;
			OnNextButtonFocus();
		}

		/// <summary>
		/// Shows the "Miscelaneous Backup Settings." page in the current wizard
		/// </summary>
		public void ShowMiscBackupSettings()
		{
            this.AxLocalBackup.ShowMiscBackupSettings();
			this.StepControlValue = StepControlEnum.MiscBackupSettings;
			OnNextButtonFocus();
		}
		#endregion public
		
		#region protected
		/// <summary>
        /// run event associated with changing state cancel button
		/// </summary>
        /// <param name="e"></param>
		protected virtual void OnChangeCancelButton(ChangeButtonEventArgs e)
		{
			if (this.ChangeCancelButton != null)
				this.ChangeCancelButton(this, e);
		}

		/// <summary>
        /// run event associated with changing state back button
		/// </summary>
        /// <param name="e"></param>
		protected virtual void OnChangeBackButton(ChangeButtonEventArgs e)
		{
			if (this.ChangeBackButton != null)
				this.ChangeBackButton(this, e);
		}


        /// <summary>
        ///  run event associated with changing state of next button
        /// </summary>
        /// <param name="e"></param>
		protected virtual void OnChangeNextButton(ChangeButtonEventArgs e)
		{
			if (this.ChangeNextButton != null)
				this.ChangeNextButton(this, e);
		}

		/// <summary>
        /// Run event associated with explicit exit
		/// </summary>
		protected void OnExit()
		{
			if (this.Exit != null)
				this.Exit(this, EventArgs.Empty);
		}

		/// <summary>
        /// run event associated with changing embedded control
		/// </summary>
        /// <param name="e"></param>
        protected virtual void OnWizardPageControlChanged(WizardPageControlChangedEventArgs e)
        {
            if (this.WizardPageControlChanged != null)
                this.WizardPageControlChanged(this, e);
        }

		/// <summary>
        /// run event associated with focus "Next" button
		/// </summary>
		protected virtual void OnNextButtonFocus()
		{
			if (this.NextButtonFocus != null)
				this.NextButtonFocus(this, EventArgs.Empty);
		}

		/// <summary>
		/// run event associated with focus "Back" button
		/// </summary>
		protected virtual void OnBackButtonFocus()
		{
			if(this.BackButtonFocus != null)
				this.BackButtonFocus(this, EventArgs.Empty);
		}


		/// <summary>
        /// run event associated with changing web-page in the embedded ActiveX control
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnWizardPageChanged(WizardPageChangedEventArgs e)
		{
			if(this.WizardPageChanged != null)
				this.WizardPageChanged(this, e);
			// _nextPage is updated after handlers run, so a handler still sees the previous page
			// through it.
			this._nextPage = e.NewPageId;
		}
		#endregion protected
	
		#region private
		#region event handlers
		/// <summary>
        /// Handler of event "AxLocalBackup.DoShowSchedule"
        /// This event occurs when the current wizard page requests that the schedule wizard be displayed.
		/// </summary>
		/// <param name="sender">object, that raise event</param>
		/// <param name="e">containt additional information</param>
		private void LocalBackup_DoShowSchedule(object sender, AxLocalBackupLib._DAxLocalBackupEvents_DoShowScheduleEvent e)
		{
            string resultLog = "LocalBackup_DoShowSchedule: pwcsFileName = {0}";
            System.SysLog.Info(resultLog, e.pwcsFileName);

			//We have to parse argument (pwcsFileName) notified in the event
			this.SetDefaultScheduledTaskName(e.pwcsFileName);

			// switch to next step of progress of this wizard in dependency on step progress
			if (this.StepControlValue == StepControlEnum.EditFileSet)
            {
                // While editing a file set, the request for a schedule means the set is finished,
                // so it is saved without showing the schedule page.
                this.AxLocalBackup.SaveScheduledFileset();
			}
			else
			{
				if (this.StepControlValue == StepControlEnum.AddModifyFileExclusionFilters || this.StepControlValue == StepControlEnum.MiscBackupSettings)
				{
					this.StepControlValue = StepControlEnum.Summary;
				}
				else
				{
					// Create mode means the schedule is already entered, from the manage page, so
					// the summary follows; otherwise the schedule page comes next.
					if (this.ucBackupTime.ShedulerEditMode == BackupTime.ShedulerMode.Create)
					{
						this.StepControlValue = StepControlEnum.Summary;
					} 
					else
					{
						this.StepControlValue = StepControlEnum.Schedule;
					}
				}
			}
		}

        /// <summary>
        /// Handler of event "AxLocalBackup.BackupFinished"
        /// This event occurs after completion of the backup process. It will not occur until the
        /// BackupStarted event is fired. 
        /// </summary>
        /// <param name="sender">object, that raise event</param>
        /// <param name="e">containt additional information</param>
		private void LocalBackup_BackupFinished(object sender, _DAxLocalBackupEvents_BackupFinishedEvent e)
		{
            string resultLog = "LocalBackup_BackupFinished : bClose = {0}, hResult = {1}, pwcsDescription = {2}";
            System.SysLog.Info(resultLog, e.bClose, e.hResult, e.pwcsDescription);

			if (this.StepControlValue == StepControlEnum.EditFileSet)
			{
				// The edited file set keeps the old task's name and its first trigger only; other
				// triggers of the task are not carried over, and a task with no triggers throws
				// here.
				Task task = TaskService.SaveTaskLocalBackup(TaskTimeBase.CreateTaskTime(this._editScheduler.Definition.Triggers[0]), this._editScheduler.Name, this.AxLocalBackup.BackupRunner, _pwcsBackupMode, _pwcsFileName, false);
				if (task == null)
					MessageBox.Show(this, Resources.MB_UnableCreateSchedule, Resources.MB_Error, MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (this._loadEditWizardStepFromExternalCode) 
				{
					OnExit();
				}
				else
				{
					this.StepControlValue = StepControlEnum.ManageSchedule;
				}
				return;
			}
			
			string pwcsBackupRunner = AxLocalBackup.BackupRunner;
			Task _taskParam = null;
			if (!this.ucBackupTime.DisableSchedule)
			{
				_taskParam = TaskService.SaveTaskLocalBackup(this.ucBackupTime.GetTaskTime(), this.ucBackupTime.ScheduleName, pwcsBackupRunner, _pwcsBackupMode, _pwcsFileName, false);
				if (_taskParam == null)
					MessageBox.Show(this, Resources.MB_UnableCreateSchedule, Resources.MB_Error, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			
			if (ucBackupSummary.RunBackupNow)
			{
				// A task that was created is run through the scheduler; otherwise the runner
				// process is started directly with the same arguments the task would use.
				if (_taskParam != null)
				{
					_taskParam.Run();			// run manualy created task
				}
				else
				{
					// With no schedule the literal ":empty:" is passed as the task name.
					String taskName = (this.ucBackupTime.DisableSchedule ? ":empty:" : this.ucBackupTime.ScheduleName);
					String argument = TaskService.GetParametersForLocalBackup(taskName, this._pwcsBackupMode, this._pwcsFileName);
					Process _exec = new Process();
					_exec.StartInfo.FileName = pwcsBackupRunner;
					_exec.StartInfo.Arguments = argument;
					_exec.Start();
				}
			}

			// The result type is applied only on the wizard path; the edit paths returned above,
			// and other steps keep the current page.
			if (StepControlValue == StepControlEnum.Summary || StepControlValue == StepControlEnum.LocalBackup)
			{
				switch (ucBackupSummary.GetResultType)
				{
					case BackupSummary.ResultType.CloseApplication:
						OnExit();
						break;
					case BackupSummary.ResultType.GoToHomePage:
						OnExit();
						break;
					case BackupSummary.ResultType.GoToManageShedule:
						StepControlValue = StepControlEnum.ManageSchedule;
						break;
					default:
						throw new NotSupportedException();
				}
			}
		}

		/// <summary>
        /// Handler of event "AxLocalBackup.BackupStarted"
        /// This event occurs after the backup process is finished collecting backup information and
        /// starts the actual backup process itself 
        /// </summary>
        /// <param name="sender">object, that raise event</param>
        /// <param name="e">containt additional information</param>
		private void LocalBackup_BackupStarted(object sender, _DAxLocalBackupEvents_BackupStartedEvent e)
		{
            string resultLog = "LocalBackup_BackupStarted : pwcsFileName = {0}";
            System.SysLog.Info(resultLog, e.pwcsFileName);
		}

        /// <summary>
        /// Handler of event "AxLocalBackup.RestoreStarted"
        /// This event occurs when the restore process is finished collecting restore information and 
        /// starts the actual restore process itself.
        /// </summary>
        /// <param name="sender">object, that raise event</param>
        /// <param name="e">containt additional information</param>
		private void LocalBackup_RestoreStarted(object sender, _DAxLocalBackupEvents_RestoreStartedEvent e)
		{
            string resultLog = "LocalBackup_RestoreStarted : pwcsFileName = {0}";
            System.SysLog.Info(resultLog, e.pwcsFileName);
		}

        /// <summary>
        /// Handler of event "AxLocalBackup.RestoreFinished"
        /// This event occurs when the restore process is completed. This event will not 
        /// occur until the RestoreStarted event is fired. 
        /// </summary>
        /// <param name="sender">object, that raise event</param>
        /// <param name="e">containt additional information</param>
		private void LocalBackup_RestoreFinished(object sender, _DAxLocalBackupEvents_RestoreFinishedEvent e)
		{
            string resultLog = "LocalBackup_RestoreFinished : bClose = {0}, hResult = {1}, pwcsDescription = {2}";
            System.SysLog.Info(resultLog, e.bClose, e.hResult, e.pwcsDescription);

            if (e.bClose)
			    OnExit();
		}

        /// <summary>
        /// Handler of event "AxLocalBackup.OnCancel"
        /// </summary>
        /// <param name="sender">object, that raise event</param>
        /// <param name="e">containt additional information</param>
		void LocalBackup_OnCancel(object sender, EventArgs e)
		{
			SysLog.Info("LocalBackup_OnCancel");
		}

        /// <summary>
        /// Handler of event "AxLocalBackup.ConfirmDialog"
        /// This event occurs when the ActiveX control would like the wizard to show a message box.
        /// </summary>
        /// <param name="sender">object, that raise event</param>
        /// <param name="e">containt additional information</param>
		private void LocalBackup_ConfirmDialog(object sender, _DAxLocalBackupEvents_ConfirmDialogEvent e)
		{
            string resultLog = "LocalBackup_ConfirmDialog: lpResult = {0}, lType = {1}, pwcsFileName = {2}";
            System.SysLog.Info(resultLog, e.lpResult, e.lType, e.pwcsFileName);

			// The control's type value is cast directly to MessageBoxButtons and the dialog result
			// is returned as an int, so both sides rely on the Win32 message box numbering.
			e.lpResult = (int)MessageBox.Show(this, string.Format("Run the backup \"{0}\" now?", e.pwcsFileName), "Run Backup?", (MessageBoxButtons)e.lType, MessageBoxIcon.Question);
		}
	
        /// <summary>
        /// Handler of event "AxLocalBackup.WizardPageControlChanged"
        /// This event occurs when the current wizard control is switched to a new control.
        /// </summary>
        /// <param name="sender">object, that raise event</param>
        /// <param name="e">containt additional information</param>
        private void LocalBackup_WizardPageControlChanged(object sender, _DAxLocalBackupEvents_WizardPageControlChangedEvent e)
        {
            string resultLog = "CLocalBackup_WizardPageControlChanged: ctrl = {0}";
            System.SysLog.Info(resultLog, e.ctrl);

            OnWizardPageControlChanged(new WizardPageControlChangedEventArgs(e));
        }

        /// <summary>
        /// Handler of event "ucBackupTime.ChangeButton"
        /// This event occurs when the "next button" has to be enable/disable
        /// </summary>
        /// <param name="sender">object, that raise event</param>
        /// <param name="e">containt additional information</param>
		private void ucBackupTime_ChangeButton(object sender, ChangeButtonEventArgs e)
		{
			OnChangeNextButton(e);
		}

		/// <summary>
		/// Edit procedure
		/// </summary>
		/// <param name="task">schedule task that has to be edited</param>
		private void EditLocalBackupSchedule(Task task)
		{
			this._editScheduler = task;
			this.ucBackupTime.LoadScheduler(task);
			this.ucBackupTime.ShedulerEditMode = BackupTime.ShedulerMode.Edit;
			this.StepControlValue = StepControlEnum.EditSchedule;
			OnNextButtonFocus();
		}

		/// <summary>
		/// Edit procedure
		/// </summary>
		/// <param name="fileName">backup set file that has to be edited</param>
		private void EditLocalBackupFileSet(String fileName)
		{
			// A nonzero result means the template loaded; otherwise the step does not change and
			// nothing is shown.
			int _result = this.AxLocalBackup.CreateBackupFromTemplate(fileName);
			if (_result != 0)
			{
				this.StepControlValue = StepControlEnum.EditFileSet;
				// Sends position 2 as if the control had raised the event, so the Next/Finish
				// button is updated for the edit page.
				LocalBackup_WizardButtonStateChanged(null, new _DAxLocalBackupEvents_WizardButtonStateChangedEvent((uint)2));
				OnNextButtonFocus();
			}
		}

        /// <summary>
        /// Schedule manager
        /// </summary>
		private void ucScheduleSet_PressButton(object sender, ScheduleSet.ButtonEventArgs args)
		{
			// Clicks are ignored unless the schedule list is the current step.
			if (this.StepControlValue != StepControlEnum.ManageSchedule)
				return;
			switch (args.TypeExit)
			{
				case ScheduleSet.TypeButton.EditSchedule:
					try
					{
						this.EditLocalBackupSchedule(args.Schedule);
					}
					catch (NotSupportedException)
					{
						// The literal string is shown as the message text, it is not a resource
						// lookup.
						MessageBox.Show(this, "Resources.MB_SchedulerNotSupported", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					} 
					break;
				case ScheduleSet.TypeButton.EditFileSet:
					this._editScheduler = args.Schedule;
					this.SetDefaultScheduledTaskName(((ExecAction)this._editScheduler.Definition.Actions[0]).Arguments);
					this.EditLocalBackupFileSet(this._pwcsFileName);
					break;
				case ScheduleSet.TypeButton.New:
					this.ucBackupTime.ShedulerEditMode = BackupTime.ShedulerMode.Create;
					this.ucBackupTime.ScheduleName = String.Empty;
					// Clearing the default name stops a name from an earlier file set being
					// offered for the new schedule.
					this._defaultScheduledTaskName = String.Empty;
					this.StepControlValue = StepControlEnum.Schedule;
					OnNextButtonFocus();
					break;
			}
		}

		
        /// <summary>
        /// Handler of event "AxLocalBackup.DoShowManageSchedule"
        /// This event occurs when the current wizard control requests that the schedule management UI become visible
        /// </summary>
        /// <param name="sender">object, that raise event</param>
        /// <param name="e">containt additional information</param>
		private void LocalBackup_DoShowManageSchedule(object sender, EventArgs e)
		{
			SysLog.Info("LocalBackup_DoShowManageSchedule");
			this.StepControlValue = StepControlEnum.ManageSchedule;
		}

		/// <summary>
		/// Parse arguments from schedule string and set appropriated fields
		/// this method sets the private fields _pwcsBackupMode, _pwcsFileName and _defaultScheduledTaskName
		/// </summary>
		/// <param name="pwcsFileName">string containing task's parameters</param>
		private void SetDefaultScheduledTaskName(string pwcsFileName)
		{
			// This overwrites _pwcsBackupMode and _pwcsFileName, which the later
			// SaveTaskLocalBackup calls read, so it must run before any task is saved.
			ParseSchedulerArguments(pwcsFileName, out _pwcsBackupMode, out _pwcsFileName);
			FileInfo file = new FileInfo(_pwcsFileName);
			// The default task name is the file name without its extension, e.g. "Daily.bks" gives
			// "Daily"; a name with no extension is used whole.
			if (file.Extension == string.Empty)
				this._defaultScheduledTaskName = file.Name;
			else
				this._defaultScheduledTaskName = file.Name.Substring(0, file.Name.Length - file.Extension.Length);
		}

		private string _pwcsBackupMode = String.Empty;
		private string _pwcsFileName = String.Empty;
		/// <summary>
		/// Parse arguments from schedule string and return task mode and file name
		/// </summary>
		/// <param name="pwcsFileName">string containing task's parameters</param>
		/// <param name="mode">task mode (i.e. "local")</param>
		/// <param name="filename">backup set filename</param>
		public static void ParseSchedulerArguments(string pwcsFileName, out string mode, out string filename)
		{
			// Leading and trailing quotes and spaces are stripped first, so a string like
			// "\"local\" \"C:\\b\\set.bks\"" becomes local" "C:\b\set.bks and the
			// quote-space-quote separators are all that remain to split on.
			pwcsFileName = pwcsFileName.Trim(new char[] { '\"', ' ' });
			// The last separator splits off the file name, so a path containing quote-space-quote
			// sequences is never cut, only the mode part may hold extra fields.
			int lastQuoteIndex = pwcsFileName.LastIndexOf("\" \"");
			try
			{
				// With no separator the whole trimmed string is the file name and the mode falls
				// back to "default".
				if (lastQuoteIndex == -1)
				{
					filename = pwcsFileName;
					mode = "default";
				}
				else
				{
					// Skips the three characters of the separator; for a"b" "c.bks (trimmed) the
					// separator is at 3 and the file name starts at 6.
					filename = pwcsFileName.Substring(lastQuoteIndex + 3);

					// Searching only before the last separator finds a separator between a leading
					// field and the mode; when found, the mode is the text between the two
					// separators.
					int modeStartIndex = pwcsFileName.IndexOf("\" \"", 0, lastQuoteIndex);
					if (modeStartIndex == -1)
					{
						// With exactly one separator everything before it is the mode, e.g. local"
						// "set.bks gives mode local.
						mode = pwcsFileName.Substring(0, lastQuoteIndex);
					}
					else
						mode = pwcsFileName.Substring(modeStartIndex + 3, lastQuoteIndex - modeStartIndex - 3);
				}
			}
			catch (ArgumentException ex)
			{
                // On a parse failure both outputs are empty rather than the exception escaping, so
                // callers must cope with an empty file name.
                System.SysLog.Error(ex, "Parsing pwcsFileName string:" + pwcsFileName);
				filename = string.Empty;
				mode = string.Empty;
			}
		}

        /// <summary>
        /// Handler of event "AxLocalBackup.WizardButtonStateChanged"
        /// This event occurs when the state of the three standard wizard buttons, Cancel, Back, and 
        /// Next, change. 
        /// </summary>
        /// <param name="sender">object, that raise event</param>
        /// <param name="e">containt additional information</param>
		private void LocalBackup_WizardButtonStateChanged(object sender, _DAxLocalBackupEvents_WizardButtonStateChangedEvent e)
		{
            string resultLog = "LocalBackup_WizardButtonStateChanged : uPos = {0}";
            System.SysLog.Info(resultLog, e.uPos);

			SetButtonProperties(e.uPos);
		}

        /// <summary>
        /// Handler of event "AxLocalBackup.WizardPageChanged"
        /// This event is fired when the current wizard page has been switched to a new page. 
        /// When a new page is displayed, the wizard buttons, Cancel, Back, and Next need to be 
        /// adjusted according to the state that makes sense for the current wizard page. You will need 
        /// to call the SetButtonProperties routine for each wizard button that you want to update. 
        /// </summary>
        ///<param name="sender">object, that raise event</param>
        ///<param name="e">containt additional information</param>
		private void LocalBackup_WizardPageChanged(object sender, _DAxLocalBackupEvents_WizardPageChangedEvent e)
		{
            string resultLog = "LocalBackup_WizardPageChanged : oldPage = {0}, newPage = {1}";
            System.SysLog.Info(resultLog, e.oldPage, e.newPage);

			OnWizardPageChanged(new WizardPageChangedEventArgs(e));
			// Positions 0, 1 and 2 are Cancel, Back and Next, and each is refreshed after a page
			// change.
			for(uint i = 0; i < 3; i++)
				SetButtonProperties(i);
		}

		#endregion handlers

		/// <summary>
		///  set properties of standart LocalBackup wizard's controls 
		/// </summary>
		/// <param name="uPos">value entered in WizardButtonStateChanged event</param>
		private void SetButtonProperties(uint uPos)
		{
            Object[] wizardButtons = (Object[])this.AxLocalBackup.CurrentWizardButtons;
			// The control may have no buttons for the current page, so a null array means nothing
			// to update.
			if (wizardButtons == null)
				return;
			object _button = wizardButtons[uPos];
			if (_button == null)
				return;			// can be 'null', so we mustn't call GetType() for all cases
			bool visible = true;
			bool enable = true;

			// In restore mode visibility comes from the control; in backup mode buttons are
			// visible except Back on the first page of the home-page wizard.
			if (!_isBackupMode)
			{
				// The button objects are COM objects with no typed interface here, so properties
				// are read by late binding through InvokeMember.
				visible = (bool)_button.GetType().InvokeMember("Visible", BindingFlags.GetProperty, null, _button, null);
			}
			else 
			{
				if (uPos == 1 && _nextPage == WizardPages.BackupTypePage && StartValue == StartEnum.FromWizard)
					visible = false;
			}

            ChangeButtonEventArgs args;
			if (uPos == 2)
			{
				// Only the Next button's enabled state and caption are read from the control;
				// Cancel and Back are always reported enabled.
				enable = (bool)_button.GetType().InvokeMember("Enable", BindingFlags.GetProperty, null, _button, null);
				string caption = (string)_button.GetType().InvokeMember("CaptionString", BindingFlags.GetProperty, null, _button, null);

				switch (caption)
				{
					// The control's "Next >>" caption is mapped to "Next"; other captions pass
					// through unchanged.
					case "Next >>":
						args = new ChangeButtonEventArgs("Next", enable, visible);
						break;
					case "Finish":
						args = new ChangeButtonEventArgs("Finish", enable, visible);
						break;
                    case "Save":
                        args = new ChangeButtonEventArgs("Save", enable, visible);
                        break;
                    case "Close":
                        args = new ChangeButtonEventArgs("Close", enable, visible);
                        break;
                    default:
                        args = new ChangeButtonEventArgs(caption, enable, visible);
                        break;
				}
			} 
			else 
			{
				args = new ChangeButtonEventArgs(null/*current caption defines in the control "args"*/, true, visible);
			}

			switch (uPos) 
			{
				case 0/*Cancel*/:
					OnChangeCancelButton(args);
					break;
				case 1/*Back*/:
					OnChangeBackButton(args);
					break;
				case 2/*Finish/Next*/:
					OnChangeNextButton(args);
					break;
			}
		}

        /// <summary>
        /// Run button 
        /// </summary>
        /// <param name="buttonID">Button that was pressed, 0 cancel, 1 back, 2 next/finish</param>
        private void ClickControlButton(uint buttonID)
        {
            Object[] _wizardButtons = (Object[])this.AxLocalBackup.CurrentWizardButtons;
            if (_wizardButtons == null)
                return;
            // buttonID must be 0, 1 or 2, the size of the control's button array.
            object _Button = _wizardButtons[buttonID];
            if (_Button == null)
                return;         // can be 'null', so we mustn't call GetType() for all cases

            // The click is made through late binding on the COM button, so the control runs its
            // own handler as if the user pressed it.
            _Button.GetType().InvokeMember("Click", BindingFlags.InvokeMethod, null, _Button, null);
        }

		private void ucLocalWizardSummary_Load(object sender, EventArgs e)
		{

		}
		#endregion private
		#endregion
		
		#region Auto generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		internal AxLocalBackupLib.AxAxLocalBackup ucAxAxLocalBackup;
		private ScheduleSet ucScheduleSet;
		private BackupTime ucBackupTime;
		private BackupSummary ucBackupSummary;

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LocalBackupWizard));
			this.ucAxAxLocalBackup = new AxLocalBackupLib.AxAxLocalBackup();
			this.ucBackupTime = new BackupTime();
			this.ucScheduleSet = new ScheduleSet();
			this.ucBackupSummary = new BackupSummary();
			((System.ComponentModel.ISupportInitialize)(this.ucAxAxLocalBackup)).BeginInit();
			this.SuspendLayout();
			// 
			// ucAxAxLocalBackup
			// 
			resources.ApplyResources(this.ucAxAxLocalBackup, "ucAxAxLocalBackup");
			this.ucAxAxLocalBackup.Name = "ucAxAxLocalBackup";
			this.ucAxAxLocalBackup.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("ucAxAxLocalBackup.OcxState")));
			this.ucAxAxLocalBackup.DoShowSchedule += new AxLocalBackupLib._DAxLocalBackupEvents_DoShowScheduleEventHandler(this.LocalBackup_DoShowSchedule);
			this.ucAxAxLocalBackup.OnCancel += new System.EventHandler(this.LocalBackup_OnCancel);
			this.ucAxAxLocalBackup.BackupFinished += new AxLocalBackupLib._DAxLocalBackupEvents_BackupFinishedEventHandler(this.LocalBackup_BackupFinished);
			this.ucAxAxLocalBackup.BackupStarted += new AxLocalBackupLib._DAxLocalBackupEvents_BackupStartedEventHandler(this.LocalBackup_BackupStarted);
			this.ucAxAxLocalBackup.RestoreFinished += new AxLocalBackupLib._DAxLocalBackupEvents_RestoreFinishedEventHandler(this.LocalBackup_RestoreFinished);
			this.ucAxAxLocalBackup.RestoreStarted += new AxLocalBackupLib._DAxLocalBackupEvents_RestoreStartedEventHandler(this.LocalBackup_RestoreStarted);
			this.ucAxAxLocalBackup.WizardPageChanged += new AxLocalBackupLib._DAxLocalBackupEvents_WizardPageChangedEventHandler(this.LocalBackup_WizardPageChanged);
			this.ucAxAxLocalBackup.WizardButtonStateChanged += new AxLocalBackupLib._DAxLocalBackupEvents_WizardButtonStateChangedEventHandler(this.LocalBackup_WizardButtonStateChanged);
			this.ucAxAxLocalBackup.ConfirmDialog += new AxLocalBackupLib._DAxLocalBackupEvents_ConfirmDialogEventHandler(this.LocalBackup_ConfirmDialog);
			this.ucAxAxLocalBackup.WizardPageControlChanged += new AxLocalBackupLib._DAxLocalBackupEvents_WizardPageControlChangedEventHandler(this.LocalBackup_WizardPageControlChanged);
			this.ucAxAxLocalBackup.DoShowManageSchedule += new System.EventHandler(this.LocalBackup_DoShowManageSchedule);
			// 
			// ucBackupTime
			// 
			this.ucBackupTime.DisableSchedule = false;
			resources.ApplyResources(this.ucBackupTime, "ucBackupTime");
			this.ucBackupTime.Name = "ucBackupTime";
			this.ucBackupTime.ShedulerEditMode = BackupTime.ShedulerMode.Create_AllowDisable;
			this.ucBackupTime.ChangeButton += new DorbeVex.Client.Library.UI.OldWizards.ChangeButtonEventHandler(this.ucBackupTime_ChangeButton);
			// 
			// ucScheduleSet
			// 
			resources.ApplyResources(this.ucScheduleSet, "ucScheduleSet");
			this.ucScheduleSet.Name = "ucScheduleSet";
			this.ucScheduleSet.PressButton += new DorbeVex.Client.Library.UI.OldWizards.Local.ScheduleSet.ButtonEventHandler(this.ucScheduleSet_PressButton);
			// 
			// ucBackupSummary
			// 
			this.ucBackupSummary.AllowNotRunNow = false;
			this.ucBackupSummary.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.ucBackupSummary, "ucBackupSummary");
			this.ucBackupSummary.ForeColor = System.Drawing.Color.Black;
			this.ucBackupSummary.GetResultType = BackupSummary.ResultType.GoToHomePage;
			this.ucBackupSummary.Name = "ucBackupSummary";
			this.ucBackupSummary.Load += new System.EventHandler(this.ucLocalWizardSummary_Load);
			// 
			// LocalBackupWizard
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.ucAxAxLocalBackup);
			this.Controls.Add(this.ucBackupSummary);
			this.Controls.Add(this.ucScheduleSet);
			this.Controls.Add(this.ucBackupTime);
			this.Name = "LocalBackupWizard";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.ucAxAxLocalBackup)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
	}
}
