/*
 * Hosts an ActiveX local backup/restore control and three child panels (schedule time editor,
 * schedule list and backup summary), and runs a wizard over them as a small state machine. The
 * host window drives it through Next, Back and Cancel. It reports button captions and states, page
 * changes, focus requests and exit through its public events. Assigning StepControlValue is the
 * one place that switches the visible panel and relabels buttons. ActiveX events feed back into
 * the same state: DoShowSchedule parses the chosen backup file into the mode and path fields, and
 * BackupFinished uses those fields to create or rewrite a Windows Task Scheduler task and
 * optionally run it.
 */
namespace DorbeVex.LocalBackup
{
    using DorbeVex.Client.Library;
    using DorbeVex.Client.Library.UI.OldWizards;
    using DorbeVex.Client.Library.UI.OldWizards.Local;
    using DorbeVex.Client.Library.TaskSheduler;
    using DorbeVex.Common;
    using DorbeVex.Integration;
    using VALSAFEN.Integration.Scheduler2;
    using VALSAFEN.Integration.Scheduler2.TaskTimes;
    using Task = Microsoft.Win32.TaskScheduler.Task;
    using ExecAction = Microsoft.Win32.TaskScheduler.ExecAction;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;

    public class LocalRestoreWizard : UserControl
    {
        /// <summary>
        /// The wizard step currently shown. The StepControlValue setter maps each value to which
        /// child control is visible and which button captions and page id are announced.
        /// </summary>
        enum StepControlEnum
        {
            LocalBackup,
            Schedule,
            ManageSchedule,
            EditSchedule,
            EditFileSet,
            Summary,
            AddModifyFileExclusionFilters,
            MiscBackupSettings
        };

        /// <summary>
        /// Records whether the flow entered at the start of the wizard or from the schedule list.
        /// Summary uses it to pick its result type, and Back uses it from Schedule and Summary.
        /// Showing ManageSchedule sets FromManage; only the two restore loaders set FromWizard.
        /// </summary>
        enum StartEnum
        {
            FromWizard,
            FromManage
        };

        /// <summary>
        /// The existing scheduled task being edited. Its first trigger and its first action's
        /// arguments are read when the task is re-saved, so it must be set before an EditSchedule
        /// or EditFileSet step finishes.
        /// </summary>
        Task _editScheduler;
        /// <summary>
        /// Name proposed for a new schedule: the backup file's name without its extension. It is
        /// copied into the schedule editor only when the Schedule step opens with an empty name.
        /// </summary>
        string _defaultScheduledTaskName = string.Empty;

        /// <summary>
        /// Cleared by the restore loaders. In restore mode SetButtonProperties takes each button's
        /// visibility from the ActiveX button; in backup mode it only hides Back on the backup type
        /// page.
        /// </summary>
        bool _isBackupMode = true;
        /// <summary>
        /// Set by LoadEditSchedule and LoadEditBackupSet. While true, finishing an edited file set
        /// or backing out of an edit raises Exit instead of returning to the schedule list.
        /// </summary>
        bool _loadEditWizardStepFromExternalCode;

        /// <summary>
        /// Backup mode parsed by ParseSchedulerArguments, passed unchanged to TaskService when a
        /// task is saved or the runner is started directly.
        /// </summary>
        string _pwcsBackupMode = string.Empty;

        /// <summary>
        /// Backup file path parsed alongside the mode; it also feeds the default task name and the
        /// template load when a file set is edited.
        /// </summary>
        string _pwcsFileName = string.Empty;
        /// <summary>
        /// Last page id passed through OnWizardPageChanged, whether it came from the ActiveX
        /// control or from a step change here. Back and SetButtonProperties branch on it.
        /// </summary>
        WizardPages _nextPage;
        StartEnum _startControl;
        StepControlEnum _stepControl;

        /// <summary>
        /// Every assignment re-applies the whole layout and raises button and page events, even
        /// when the value is unchanged. The Summary case reads StartValue, so StartValue must
        /// already hold the right entry point.
        /// </summary>
        StepControlEnum StepControlValue
        {
            get { return _stepControl; }
            set
            {
                _stepControl = value;
                switch (_stepControl)
                {
                    // These steps show the ActiveX control. Only the exclusion, misc-settings and
                    // edit-file-set steps relabel Next here; plain LocalBackup leaves captions to
                    // the ActiveX WizardButtonStateChanged events.
                    case StepControlEnum.AddModifyFileExclusionFilters:
                    case StepControlEnum.MiscBackupSettings:
                    case StepControlEnum.EditFileSet:
                    case StepControlEnum.LocalBackup:
                        ucBackupTime.Visible = false;
                        AxLocalBackup.Show();
                        ucScheduleSet.Visible = false;
                        ucBackupSummary.Visible = false;
                        if (_stepControl == StepControlEnum.AddModifyFileExclusionFilters ||
                            _stepControl == StepControlEnum.MiscBackupSettings)
                        {
                            this.OnChangeNextButton(new ChangeButtonEventArgs("Save", true, true));
                        }
                        else if (_stepControl == StepControlEnum.EditFileSet)
                        {
                            this.OnChangeNextButton(new ChangeButtonEventArgs("Finish", true, true));
                        }
                        break;

                    case StepControlEnum.Schedule:
                    case StepControlEnum.EditSchedule:
                        ucBackupTime.Visible = true;
                        ucBackupTime.OnChangeButton();
                        AxLocalBackup.Hide();
                        ucScheduleSet.Visible = false;
                        ucBackupSummary.Visible = false;
                        // The name is prefilled only for a new schedule with a blank name;
                        // EditSchedule keeps the name loaded from the existing task.
                        if (ucBackupTime.ScheduleName == string.Empty && _stepControl == StepControlEnum.Schedule)
                        {
                            ucBackupTime.ScheduleName = _defaultScheduledTaskName;
                        }


                        if (_stepControl == StepControlEnum.EditSchedule)
                        {
                            OnWizardPageChanged(new WizardPageChangedEventArgs(WizardPages.EditScedulePage));
                            OnChangeNextButton(new ChangeButtonEventArgs("Finish", true, true));
                        }
                        else
                        {
                            OnWizardPageChanged(new WizardPageChangedEventArgs(WizardPages.BackupSchedulePage));
                            OnChangeNextButton(new ChangeButtonEventArgs("Next", true, true));
                        }
                        break;

                    // The list is reloaded each time it is shown and Next is hidden. Marking
                    // FromManage makes a later Summary return here and changes where Back leads
                    // from Schedule and Summary.
                    case StepControlEnum.ManageSchedule:
                        ucBackupTime.Visible = false;
                        ucScheduleSet.LoadData();
                        AxLocalBackup.Hide();
                        ucScheduleSet.Visible = true;
                        ucBackupSummary.Visible = false;
                        OnChangeBackButton(new ChangeButtonEventArgs(null, true, true));
                        OnChangeNextButton(new ChangeButtonEventArgs(null, false, false));
                        OnWizardPageChanged(new WizardPageChangedEventArgs(WizardPages.BackupManageSchedules));
                        StartValue = StartEnum.FromManage;
                        break;

                    case StepControlEnum.Summary:
                        ucBackupTime.Visible = false;
                        AxLocalBackup.Hide();
                        ucScheduleSet.Visible = false;
                        // Skipping the run-now choice is allowed only when a schedule will be
                        // created. With scheduling disabled, the summary must run the backup.
                        ucBackupSummary.AllowNotRunNow = !ucBackupTime.DisableSchedule;
                        // The chosen result type is read again in BackupFinished to decide between
                        // exiting and returning to the schedule list.
                        switch (StartValue)
                        {
                            case StartEnum.FromManage:
                                ucBackupSummary.GetResultType = BackupSummary.ResultType.GoToManageShedule;
                                break;

                            case StartEnum.FromWizard:
                                ucBackupSummary.GetResultType = BackupSummary.ResultType.GoToHomePage;
                                break;

                            default:
                                throw new NotSupportedException();
                        }
                        // Passing null instead of a task time tells the summary that no schedule
                        // will be created.
                        ucBackupSummary.LoadData(AxLocalBackup.GetFolderList(),
                                                 AxLocalBackup.GetFilelist(),
                                                 AxLocalBackup.GetIsIncremental(),
                                                 AxLocalBackup.GetBackupName(),
                                                 ucBackupTime.DisableSchedule ? null : ucBackupTime.GetTaskTime());
                        ucBackupSummary.Visible = true;
                        this.OnChangeNextButton(new ChangeButtonEventArgs("Finish", true, true));
                        OnWizardPageChanged(new WizardPageChangedEventArgs(WizardPages.SummaryPage));
                        break;
                }
            }
        }

        StartEnum StartValue
        {
            get { return _startControl; }
            set { _startControl = value; }
        }

        /// <summary>
        /// Same executable path that scheduled tasks launch and that BackupFinished starts directly
        /// when no task exists.
        /// </summary>
        public string BackupRunnerPath
        {
            get { return AxLocalBackup.BackupRunner; }
        }

        public event EventHandler BackButtonFocus;

        public event ChangeButtonEventHandler ChangeBackButton;

        public event ChangeButtonEventHandler ChangeCancelButton;

        public event ChangeButtonEventHandler ChangeNextButton;

        public event EventHandler Exit;

        public event EventHandler NextButtonFocus;

        public event WizardPageChangedHandler WizardPageChanged;

        public event WizardPageControlChangedHandler WizardPageControlChanged;

        internal AxLocalBackupLib.AxAxLocalBackup ucAxAxLocalBackup;
        private ScheduleSet ucScheduleSet;
        private BackupTime ucBackupTime;
        
        /// <summary>
        /// Raised by the ActiveX control once a file set is chosen. The file name is parsed first
        /// because every branch, and the later BackupFinished, relies on the mode and path fields.
        /// In Create mode the schedule was set before the file set (Schedule, Next, LocalBackup),
        /// so the flow moves to Summary. In other modes the file set comes first, so the flow moves
        /// to Schedule.
        /// </summary>
        private void LocalBackup_DoShowSchedule(object sender, AxLocalBackupLib._DAxLocalBackupEvents_DoShowScheduleEvent e)
        {
            SysLog.Info("LocalBackup_DoShowSchedule: pwcsFileName = {0}", e.pwcsFileName);
            SetDefaultScheduledTaskName(e.pwcsFileName);
            if (StepControlValue == StepControlEnum.EditFileSet)
            {
                // Editing a file set skips the summary; the task is rewritten in BackupFinished
                // while this step is still active.
                AxLocalBackup.SaveScheduledFileset();
            }
            else if (StepControlValue == StepControlEnum.AddModifyFileExclusionFilters ||
                     StepControlValue == StepControlEnum.MiscBackupSettings)
            {
                StepControlValue = StepControlEnum.Summary;
            }
            else
            {
                if (ucBackupTime.ShedulerEditMode == BackupTime.ShedulerMode.Create)
                {
                    StepControlValue = StepControlEnum.Summary;
                }
                else
                {
                    StepControlValue = StepControlEnum.Schedule;
                }
            }
        }

        /// <summary>
        /// Two paths. In EditFileSet the existing task is re-saved under its own name with its
        /// first trigger and the newly parsed mode and path. In any other step a task is created
        /// from the schedule editor unless scheduling is disabled, the backup may run, and the
        /// summary's result type picks the next screen.
        /// </summary>
        private void LocalBackup_BackupFinished(object sender, AxLocalBackupLib._DAxLocalBackupEvents_BackupFinishedEvent e)
        {
            SysLog.Info("LocalBackup_BackupFinished : bClose = {0}, hResult = {1}, pwcsDescription = {2}",
                         e.bClose,
                         e.hResult,
                         e.pwcsDescription);

            if (StepControlValue == StepControlEnum.EditFileSet)
            {
                // Creating scheduler task.
                Task task = TaskService.SaveTaskLocalBackup(TaskTimeBase.CreateTaskTime(_editScheduler.Definition.Triggers[0]),
                                                     _editScheduler.Name,
                                                     AxLocalBackup.BackupRunner,
                                                     _pwcsBackupMode,
                                                     this._pwcsFileName, false);
                // A failed save is only reported; the flow still exits or returns to the list.
                if (task == null)
                {
                    MessageBox.Show(this, Resources.MB_UnableCreateSchedule, Resources.MB_Error, MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk);
                }

                if (_loadEditWizardStepFromExternalCode)
                {
                    OnExit();
                }
                else
                {
                    StepControlValue = StepControlEnum.ManageSchedule;
                }
            }
            else
            {
                var backupRunnerPath = AxLocalBackup.BackupRunner;
				Task task  = null;

                if (!ucBackupTime.DisableSchedule)
                {
                   // Creating scheduler task.
                   task = TaskService.SaveTaskLocalBackup(ucBackupTime.GetTaskTime(),
                                                                                    ucBackupTime.ScheduleName,
                                                                                    backupRunnerPath,
                                                                                    _pwcsBackupMode,
                                                                                    this._pwcsFileName, false);
                    // Failure only shows a message; task stays null, so a run-now request below
                    // falls back to starting the runner directly.
                    if (task == null)
                    {
                        MessageBox.Show(this, Resources.MB_UnableCreateSchedule, Resources.MB_Error,
                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
				
                // When a task was saved it is run through Task Scheduler. Otherwise the runner is
                // launched directly with the arguments TaskService would build, using ":empty:" as
                // the task name when scheduling is disabled.
                if (ucBackupSummary.RunBackupNow)
                {
					if (task != null)
                	{
						task.Run();
					}
					else
					{
                    	var taskName = ucBackupTime.DisableSchedule ? ":empty:" : ucBackupTime.ScheduleName;
                    	var parameters = TaskService.GetParametersForLocalBackup(taskName, _pwcsBackupMode, _pwcsFileName);
                    	var myprocess = new Process
                            {StartInfo = {FileName = backupRunnerPath, Arguments = parameters}};
                    	myprocess.Start();	
					}					
                }
                
                // Routing happens only from Summary or LocalBackup; in any other step the wizard
                // stays where it is after the backup.
                if (StepControlValue == StepControlEnum.Summary || StepControlValue == StepControlEnum.LocalBackup)
                {
                    switch (ucBackupSummary.GetResultType)
                    {
                        case BackupSummary.ResultType.GoToHomePage:
                            OnExit();
                            break;

                        case BackupSummary.ResultType.GoToManageShedule:
                            StepControlValue = StepControlEnum.ManageSchedule;
                            break;

                        case BackupSummary.ResultType.CloseApplication:
                            OnExit();
                            break;

                        default:
                            throw new NotSupportedException();
                    }
                }
            }
        }

        private void LocalBackup_BackupStarted(object sender, AxLocalBackupLib._DAxLocalBackupEvents_BackupStartedEvent e)
        {
            SysLog.Info("LocalBackup_BackupStarted : pwcsFileName = {0}", e.pwcsFileName);
        }

        private void LocalBackup_RestoreStarted(object sender, AxLocalBackupLib._DAxLocalBackupEvents_RestoreStartedEvent e)
        {
            SysLog.Info("LocalBackup_RestoreStarted : pwcsFileName = {0}", e.pwcsFileName);
        }

        private void LocalBackup_RestoreFinished(object sender, AxLocalBackupLib._DAxLocalBackupEvents_RestoreFinishedEvent e)
        {
            SysLog.Info("LocalBackup_RestoreFinished : bClose = {0}, hResult = {1}, pwcsDescription = {2}",
                         e.bClose,
                         e.hResult,
                         e.pwcsDescription);
            // Exit is raised only when the ActiveX control asks to close; otherwise the restore
            // pages stay up.
            if (e.bClose)
            {
                OnExit();
            }
        }

        private void LocalBackup_OnCancel(object sender, EventArgs e)
        {
            SysLog.Info("LocalBackup_OnCancel");
        }

        private void LocalBackup_ConfirmDialog(object sender, AxLocalBackupLib._DAxLocalBackupEvents_ConfirmDialogEvent e)
        {
            SysLog.Info("LocalBackup_ConfirmDialog: lpResult = {0}, lType = {1}, pwcsFileName = {2}",
                         e.lpResult,
                         e.lType,
                         e.pwcsFileName);
            // The ActiveX button type is cast to MessageBoxButtons and the DialogResult cast back
            // to int, so both sides must share the WinForms numeric codes. For example, lType 4
            // shows Yes/No, and choosing Yes stores 6.
            e.lpResult = (int) (MessageBox.Show(this,
                    string.Format("Run the backup \"{0}\" now?", e.pwcsFileName), "Run Backup?",
                    (MessageBoxButtons) e.lType, MessageBoxIcon.Question));
        }

        private void LocalBackup_WizardPageControlChanged(object sender,
                                                          AxLocalBackupLib._DAxLocalBackupEvents_WizardPageControlChangedEvent e)
        {
            SysLog.Info("CLocalBackup_WizardPageControlChanged: ctrl = {0}", e.ctrl);
            OnWizardPageControlChanged(new WizardPageControlChangedEventArgs(e));
        }

        /// <summary>
        /// Forwards the schedule editor's Next-button requests to the host unchanged.
        /// </summary>
        private void ucBackupTime_ChangeButton(object sender, ChangeButtonEventArgs e)
        {
            OnChangeNextButton(e);
        }


        /// <summary>
        /// Enter edit local backup schedule
        /// </summary>
        private void EditLocalBackupSchedule(Task task)
        {
            _editScheduler = task;

            ucBackupTime.LoadScheduler(task);
            ucBackupTime.ShedulerEditMode = BackupTime.ShedulerMode.Edit;

            StepControlValue = StepControlEnum.EditSchedule;
            OnNextButtonFocus();
        }

        /// <summary>
        /// Enter editing of backup file set
        /// </summary>
        private void EditLocalBackupFileSet(string fileName)
        {
            // A zero result leaves the step unchanged. Otherwise the step is set first and then
            // button position 2 is re-read from the ActiveX control, so the ActiveX Next caption
            // and state replace the "Finish" set by the step setter.
            if (AxLocalBackup.CreateBackupFromTemplate(fileName) != 0)
            {
                StepControlValue = StepControlEnum.EditFileSet;
                LocalBackup_WizardButtonStateChanged(null,
                                                     new AxLocalBackupLib._DAxLocalBackupEvents_WizardButtonStateChangedEvent(
                                                         2));
                OnNextButtonFocus();
            }
        }

        private void ucScheduleSet_PressButton(object sender, ScheduleSet.ButtonEventArgs args)
        {
            // Presses are ignored unless the schedule list is the visible step.
            if (StepControlValue != StepControlEnum.ManageSchedule)
            {
                return;
            }
            switch (args.TypeExit)
            {
                case ScheduleSet.TypeButton.EditSchedule:
                    // Edit the sevice
                    try
                    {
                        EditLocalBackupSchedule(args.Schedule);
                    }
                    catch (NotSupportedException)
                    {
                        MessageBox.Show(this, "Resources.MB_SchedulerNotSupported", "Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    break;
                // The mode and file path are recovered from the first action's arguments of the
                // selected task, then that path is loaded as the file set template.
                case ScheduleSet.TypeButton.EditFileSet:
                    // Edit the set for schedule
                    _editScheduler = args.Schedule;
                    this.SetDefaultScheduledTaskName(((ExecAction)_editScheduler.Definition.Actions[0]).Arguments);
                    EditLocalBackupFileSet(_pwcsFileName);
                    break;
                // Starting a new schedule resets to Create mode with empty names, so the schedule
                // is set first and the file set follows.
                case ScheduleSet.TypeButton.New:
                    ucBackupTime.ShedulerEditMode = BackupTime.ShedulerMode.Create;
                    ucBackupTime.ScheduleName = string.Empty;
                    _defaultScheduledTaskName = string.Empty;
                    StepControlValue = StepControlEnum.Schedule;
                    OnNextButtonFocus();
                    break;
            }
        }

        private void LocalBackup_DoShowManageSchedule(object sender, EventArgs e)
        {
            SysLog.Info("LocalBackup_DoShowManageSchedule");
            StepControlValue = StepControlEnum.ManageSchedule;
        }

        /// <summary>
        /// Example: arguments "m" "C:\Sets\Daily.xyz" parse to mode m and path C:\Sets\Daily.xyz.
        /// The name is Daily.xyz and the extension .xyz, so the default task name is Daily. A path
        /// without an extension is used whole.
        /// </summary>
        private void SetDefaultScheduledTaskName(string pwcsFileName)
        {
            ParseSchedulerArguments(pwcsFileName, out _pwcsBackupMode, out _pwcsFileName);
            var fileInfo = new FileInfo(_pwcsFileName);
            if (fileInfo.Extension == string.Empty)
            {
                _defaultScheduledTaskName = fileInfo.Name;
            }
            else
            {
                _defaultScheduledTaskName = fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length);
            }
        }

        /// <summary>
        /// Positions follow the final switch: 0 Cancel, 1 Back, 2 Next. Properties are read from
        /// the ActiveX button objects by late-bound reflection. If there is no button array or no
        /// entry at that position, no event is raised. Only Next takes its enabled state and
        /// caption from the ActiveX control; Cancel and Back are always enabled with a null
        /// caption.
        /// </summary>
        private void SetButtonProperties(uint uPos)
        {
            var arrButtons = (object[]) AxLocalBackup.CurrentWizardButtons;
            if (arrButtons == null)
            {
                return;
            }
            var button = arrButtons[uPos];
            if (button == null)
            {
                return;
            }
            var visible = true;
            var enabled = true;
            ChangeButtonEventArgs e;
            if (!_isBackupMode)
            {
                // Restore mode visible button.
                visible =
                    (bool) button.GetType().InvokeMember("Visible",
                                                         BindingFlags.GetProperty,
                                                         null,
                                                         button,
                                                         null);
            }
            else
            {
                // The first backup page started from the wizard has nothing to go back to inside
                // the control, so Back is hidden there.
                if (uPos == 1 && _nextPage == WizardPages.BackupTypePage && StartValue == StartEnum.FromWizard)
                {
                    // Backup mode back not visible.
                    visible = false;
                }
            }

            if (uPos == 2)
            {
                enabled =
                    (bool) button.GetType().InvokeMember("Enable",
                                                         BindingFlags.GetProperty,
                                                         null,
                                                         button,
                                                         null);
                var stringText =
                    (string) button.GetType().InvokeMember("CaptionString",
                                                           BindingFlags.GetProperty,
                                                           null,
                                                           button,
                                                           null);
                switch (stringText)
                {
                    // The ActiveX "Next >>" caption is shortened to "Next"; any other caption,
                    // including unlisted ones, is passed through as is.
                    case "Next >>":
                        e = new ChangeButtonEventArgs("Next", enabled, visible);
                        break;

                    case "Save":
                        e = new ChangeButtonEventArgs("Save", enabled, visible);
                        break;

                    case "Finish":
                        e = new ChangeButtonEventArgs("Finish", enabled, visible);
                        break;

                    case "Close":
                        e = new ChangeButtonEventArgs("Close", enabled, visible);
                        break;

                    default:
                        e = new ChangeButtonEventArgs(stringText, enabled, visible);
                        break;
                }
            }
            else
            {
                e = new ChangeButtonEventArgs(null, true, visible);
            }

            switch (uPos)
            {
                case 0:
                    OnChangeCancelButton(e);
                    break;

                case 1:
                    OnChangeBackButton(e);
                    break;

                case 2:
                    OnChangeNextButton(e);
                    break;
            }
        }

        private void LocalBackup_WizardButtonStateChanged(object sender,
                                                          AxLocalBackupLib._DAxLocalBackupEvents_WizardButtonStateChangedEvent
                                                              e)
        {
            SysLog.Info("LocalBackup_WizardButtonStateChanged : uPos = {0}", e.uPos);
            SetButtonProperties(e.uPos);
        }

        private void LocalBackup_WizardPageChanged(object sender,
                                                   AxLocalBackupLib._DAxLocalBackupEvents_WizardPageChangedEvent e)
        {
            SysLog.Info("LocalBackup_WizardPageChanged : oldPage = {0}, newPage = {1}",
                         e.oldPage,
                         e.newPage);
            // The page event is raised before the buttons are refreshed because
            // OnWizardPageChanged updates _nextPage, which SetButtonProperties reads for the Back
            // visibility rule.
            OnWizardPageChanged(new WizardPageChangedEventArgs(e));
            for (uint i = 0; i < 3; i++)
            {
                SetButtonProperties(i);
            }
        }

        /// <summary>
        /// Lets the ActiveX control move between its own pages by clicking its button at the given
        /// position. It does nothing when the control exposes no button there.
        /// </summary>
        private void ClickControlButton(uint uPos)
        {
            var arrButtons = (object[]) AxLocalBackup.CurrentWizardButtons;
            if (arrButtons == null)
            {
                return;
            }
            var button = arrButtons[uPos];
            if (button == null)
            {
                return;
            }

            button.GetType().InvokeMember("Click", BindingFlags.InvokeMethod, null, button, null);
        }

        public LocalRestoreWizard()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Guards Cancel so the ActiveX control is cancelled and disposed only once, however many
        /// times the host calls it.
        /// </summary>
        bool isLocalBackupContainerCancelled = false;

        /// <summary>
        /// Enters restore mode on the ActiveX pages. From here on, the control's page and button
        /// events drive the host's buttons, and RestoreFinished decides when to exit.
        /// </summary>
        public void LoadRestoreUI()
        {
            _isBackupMode = false;
            StepControlValue = StepControlEnum.LocalBackup;
            StartValue = StartEnum.FromWizard;

            SysLog.Info("Call AxLocalBackup.ShowRestoreUI()");
            AxLocalBackup.ShowRestoreUI();
        }

        public void LoadRestoreFileUI(string backupFileName)
        {
            _isBackupMode = false;
            StepControlValue = StepControlEnum.LocalBackup;
            StartValue = StartEnum.FromWizard;

            SysLog.Info("Call AxLocalBackup.ShowRestoreFileUI({0})", backupFileName);
            AxLocalBackup.ShowRestoreFileUI(backupFileName);
        }

        /// <summary>
        /// The flag is set after the edit step is entered, so it only affects what Back, Next and
        /// BackupFinished do later.
        /// </summary>
        public void LoadEditSchedule(Task task)
        {
            EditLocalBackupSchedule(task);
            _loadEditWizardStepFromExternalCode = true;
        }

        /// <summary>
        /// If the template load fails, the step does not change but the task and the flag are still
        /// set.
        /// </summary>
        public void LoadEditBackupSet(Task task, string fileName)
        {
            _editScheduler = task;
            EditLocalBackupFileSet(fileName);
            _loadEditWizardStepFromExternalCode = true;
        }

        AxLocalBackupLib.AxAxLocalBackup AxLocalBackup
        {
            get { return this.ucAxAxLocalBackup; }
        }

        /// <summary>
        /// Reflects the summary's choice, which the host can read after Exit is raised.
        /// </summary>
        public BackupSummary.ResultType GetResultType
        {
            get { return ucBackupSummary.GetResultType; }
        }

        BackupSummary ucBackupSummary;



        public void Cancel()
        {
            if (!isLocalBackupContainerCancelled)
            {
                isLocalBackupContainerCancelled = true;
                AxLocalBackup.Cancel();
                AxLocalBackup.Dispose();
                OnExit();
            }
        }

        /// <summary>
        /// Back branches on the step and then requests focus for the Back button. The
        /// Schedule-from-list branch returns before that focus request.
        /// </summary>
        public void Back()
        {
            switch (StepControlValue)
            {
                case StepControlEnum.EditSchedule:
                case StepControlEnum.EditFileSet:
                    // В случае редактирования расписания или набора для бекапа
                    // кнопка Back позволяет уйти в предыдущее меню.
                    AxLocalBackup.Cancel();
                    if (_loadEditWizardStepFromExternalCode)
                    {
                        OnExit();
                    }
                    else
                    {
                        StepControlValue = StepControlEnum.ManageSchedule;
                    }
                    break;

                case StepControlEnum.AddModifyFileExclusionFilters:
                case StepControlEnum.MiscBackupSettings:
                    // In these steps Back presses the ActiveX Cancel button (position 0) rather
                    // than leaving the step here.
                    ClickControlButton(0);
                    break;

                // From the list, the file set follows the schedule, so Back returns to the ActiveX
                // file set pages. From the wizard, the schedule follows the file set, so Back
                // returns to Schedule.
                case StepControlEnum.Summary:
                    if (StartValue == StartEnum.FromManage)
                    {
                        StepControlValue = StepControlEnum.LocalBackup;
                        AxLocalBackup.ShowAfterScheduleSettingUI(0);
                    }
                    else
                    {
                        StepControlValue = StepControlEnum.Schedule;
                    }
                    break;

                case StepControlEnum.Schedule:
                    if (StartValue == StartEnum.FromManage)
                    {
                        if (_loadEditWizardStepFromExternalCode)
                        {
                            OnExit();
                            return;
                        }
                        StepControlValue = StepControlEnum.ManageSchedule;
                        return;
                    }
                    StepControlValue = StepControlEnum.LocalBackup;
                    AxLocalBackup.ShowAfterScheduleSettingUI(0);
                    break;

                // On the first backup page the ActiveX session is cancelled. From the list, Back
                // goes to the Schedule step that preceded it; otherwise the wizard exits. The
                // restore location page exits at once. Any other page goes back through the
                // ActiveX Back button.
                case StepControlEnum.LocalBackup:
                    switch (_nextPage)
                    {
                        case WizardPages.BackupTypePage:
                            ucAxAxLocalBackup.Cancel();
                            if (StartValue == StartEnum.FromManage)
                            {
                                StepControlValue = StepControlEnum.Schedule;
                                break;
                            }
                            OnExit();
                            break;

                        case WizardPages.RestoreLocationPage:
                            OnExit();
                            break;
                        default:
                            ClickControlButton(1);
                            break;
                    }
                    break;
            }


            OnBackButtonFocus();
        }

        /// <summary>
        /// Next branches on the step and then requests focus for the Next button, except when the
        /// schedule editor rejects its input.
        /// </summary>
        public void Next()
        {
            switch (StepControlValue)
            {
                case StepControlEnum.EditSchedule:
                    if (!ucBackupTime.AllowNext())
                    {
                        return;
                    }
                    // The old task is deleted by name before the new one is saved. If the save
                    // fails, the old task is recreated from its first trigger and the mode and
                    // path re-parsed from its first action. The step then returns to the schedule
                    // list and the scheduler wrapper is disposed.
                    using (var scheduler = new Scheduler())
                    {
                        scheduler.DeleteTask(_editScheduler.Name);
                        this.SetDefaultScheduledTaskName(((ExecAction)_editScheduler.Definition.Actions[0]).Arguments);
                        var task = TaskService.SaveTaskLocalBackup(ucBackupTime.GetTaskTime(),
                                                                                         ucBackupTime.ScheduleName,
                                                                                         AxLocalBackup.BackupRunner,
                                                                                         _pwcsBackupMode,
                                                                                         this._pwcsFileName,
          false);
                        if (task == null)
                        {
                            // Puts the original task back so the existing schedule is kept.
                            TaskService.SaveTaskLocalBackup(TaskTimeBase.CreateTaskTime(_editScheduler.Definition.Triggers[0]),
                                                            _editScheduler.Name,
                                                            AxLocalBackup.BackupRunner,
                                                            _pwcsBackupMode,
                                                            this._pwcsFileName, false);
                            MessageBox.Show(this, "Unable to create schedule task", "Error",
                                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }

                        _editScheduler = null;
                        StepControlValue = StepControlEnum.ManageSchedule;
                    }
                    break;

                case StepControlEnum.EditFileSet:
                    {
                        // After confirmation the ActiveX Next button is pressed. The task rewrite
                        // itself happens in the DoShowSchedule and BackupFinished handlers while
                        // this step is active.
                        var dialogResult = MessageBox.Show(this.ParentForm, "The sheduler task will be re-written. Ok?", "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                        if (dialogResult == DialogResult.OK)
                        {
                            ClickControlButton(2);
                        }
                    }
                    break;

                case StepControlEnum.Schedule:
                    if (!ucBackupTime.AllowNext())
                    {
                        return;
                    }
                    // In Create mode the file set pages come next, started with the chosen
                    // schedule name; in other modes the file set was already chosen, so the
                    // summary follows.
                    if (ucBackupTime.ShedulerEditMode == BackupTime.ShedulerMode.Create)
                    {
                        StepControlValue = StepControlEnum.LocalBackup;
                        AxLocalBackup.ShowManagedBackupUI(ucBackupTime.ScheduleName);
                    }
                    else
                    {
                        StepControlValue = StepControlEnum.Summary;
                    }
                    break;


                case StepControlEnum.Summary:
                    // With no schedule and no run-now request there is nothing to save, and the
                    // wizard stays on Summary. Otherwise saving the file set leads to task
                    // creation in BackupFinished.
                    if (ucBackupTime.DisableSchedule && !ucBackupSummary.RunBackupNow)
                    {
                        break;
                    }
                    AxLocalBackup.SaveScheduledFileset();
                    break;

                default:
                    // Other steps are ActiveX pages, which advance through the control's own Next
                    // button (position 2).
                    ClickControlButton(2);
                    break;
            }
            OnNextButtonFocus();
        }

        /// <summary>
        /// Only the schedule editor receives the transparency setting.
        /// </summary>
        public virtual void SetTransparent()
        {
            ucBackupTime.SetTransparent();
        }

        /// <summary>
        /// The ActiveX page is opened first; the step then relabels Next to "Save", and Back in
        /// this step presses the ActiveX Cancel button.
        /// </summary>
        public void ShowAddModifyFileExclusionFilters()
        {
            AxLocalBackup.ShowAddModifyFileExclusionFilters();
            StepControlValue = StepControlEnum.AddModifyFileExclusionFilters;
            OnNextButtonFocus();
        }

        public void ShowMiscBackupSettings()
        {
            AxLocalBackup.ShowMiscBackupSettings();
            StepControlValue = StepControlEnum.MiscBackupSettings;
            OnNextButtonFocus();
        }

        /// <summary>
        /// Quotes and spaces are trimmed from both ends, and the text is split on the last
        /// quote-space-quote. For example, "m" "C:\a.xyz" gives mode m and filename C:\a.xyz. With
        /// three quoted parts, "a" "b" "c" gives mode b and filename c, so the first part is
        /// dropped. Without a separator, the whole text is the filename and the mode is "default".
        /// A Substring ArgumentException leaves both outputs empty.
        /// </summary>
        public static void ParseSchedulerArguments(string pwcsFileName, out string mode, out string filename)
        {
            pwcsFileName = pwcsFileName.Trim(new[] {'\"', ' '});
            var lastIndexOf = pwcsFileName.LastIndexOf("\" \"");
            try
            {
                if (lastIndexOf == -1)
                {
                    filename = pwcsFileName;
                    mode = "default";
                }
                else
                {
                    filename = pwcsFileName.Substring(lastIndexOf + 3);
                    // Searches only the range before the last separator, so it finds the earlier
                    // separator if there is one.
                    var indexOf = pwcsFileName.IndexOf("\" \"", 0, lastIndexOf);
                    mode = indexOf == -1 ? pwcsFileName.Substring(0, lastIndexOf) : pwcsFileName.Substring(indexOf + 3, lastIndexOf - indexOf - 3);
                }
            }
            catch (ArgumentException exc)
            {
                SysLog.Error(exc, "Parsing pwcsFileName string:" + pwcsFileName);
                filename = string.Empty;
                mode = string.Empty;
            }
        }

        #region  Callback functions.

        /// <summary>
        /// Each raiser invokes its event only when a handler is attached, passing this control as
        /// sender.
        /// </summary>
        protected virtual void OnChangeCancelButton(ChangeButtonEventArgs e)
        {
            if (ChangeCancelButton != null)
            {
                ChangeCancelButton(this, e);
            }
        }

        protected virtual void OnChangeBackButton(ChangeButtonEventArgs e)
        {
            if (ChangeBackButton != null)
            {
                ChangeBackButton(this, e);
            }
        }

        protected virtual void OnChangeNextButton(ChangeButtonEventArgs e)
        {
            if (ChangeNextButton != null)
            {
                ChangeNextButton(this, e);
            }
        }

        protected void OnExit()
        {
            if (Exit != null)
            {
                Exit(this, EventArgs.Empty);
            }
        }

        protected virtual void OnWizardPageControlChanged(WizardPageControlChangedEventArgs e)
        {
            WizardPageControlChangedHandler handler = WizardPageControlChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnNextButtonFocus()
        {
            if (NextButtonFocus != null)
            {
                NextButtonFocus(this, EventArgs.Empty);
            }
        }

        protected virtual void OnBackButtonFocus()
        {
            if (BackButtonFocus != null)
            {
                BackButtonFocus(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The handler runs before _nextPage is updated, so subscribers still see the previous page
        /// id in that field.
        /// </summary>
        protected virtual void OnWizardPageChanged(WizardPageChangedEventArgs e)
        {
            WizardPageChangedHandler handler = WizardPageChanged;
            if (handler != null)
            {
                handler(this, e);
            }
            _nextPage = e.NewPageId;
        }

        #endregion

        private void ucLocalWizardSummary_Load(object sender, EventArgs args)
        {
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        /// <summary>
        /// Every ActiveX event is wired to a handler here. The schedule editor starts in
        /// Create_AllowDisable mode, so the first wizard pass reaches the Schedule step after the
        /// file set rather than before it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof (LocalRestoreWizard));
            this.ucAxAxLocalBackup = new AxLocalBackupLib.AxAxLocalBackup();
            this.ucBackupTime = new BackupTime();
            this.ucScheduleSet = new ScheduleSet();
            this.ucBackupSummary = new BackupSummary();
            ((System.ComponentModel.ISupportInitialize) (this.ucAxAxLocalBackup)).BeginInit();
            this.SuspendLayout();
            // 
            // ucAxAxLocalBackup
            // 
            resources.ApplyResources(this.ucAxAxLocalBackup, "ucAxAxLocalBackup");
            this.ucAxAxLocalBackup.Name = "ucAxAxLocalBackup";
            this.ucAxAxLocalBackup.OcxState = ((System.Windows.Forms.AxHost.State) (resources.GetObject("ucAxAxLocalBackup.OcxState")));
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
            this.ucBackupTime.BackColor = Color.White;
            this.ucBackupTime.DisableSchedule = false;
            resources.ApplyResources(this.ucBackupTime, "ucBackupTime");
            this.ucBackupTime.Name = "ucBackupTime";
            this.ucBackupTime.ShedulerEditMode =
                DorbeVex.Client.Library.UI.OldWizards.Local.BackupTime.ShedulerMode.Create_AllowDisable;
            this.ucBackupTime.ChangeButton += new ChangeButtonEventHandler(this.ucBackupTime_ChangeButton);
            // 
            // ucScheduleSet
            // 
            this.ucScheduleSet.BackColor = Color.White;
            resources.ApplyResources(this.ucScheduleSet, "ucScheduleSet");
            this.ucScheduleSet.Name = "ucScheduleSet";
            this.ucScheduleSet.PressButton +=
                new DorbeVex.Client.Library.UI.OldWizards.Local.ScheduleSet.ButtonEventHandler(this.ucScheduleSet_PressButton);
            // 
            // ucBackupSummary
            // 
            this.ucBackupSummary.AllowNotRunNow = false;
            this.ucBackupSummary.BackColor = Color.White;
            resources.ApplyResources(this.ucBackupSummary, "ucBackupSummary");
            this.ucBackupSummary.ForeColor = Color.Black;
            this.ucBackupSummary.GetResultType = BackupSummary.ResultType.GoToHomePage;
            this.ucBackupSummary.Name = "ucBackupSummary";
            this.ucBackupSummary.Load += new EventHandler(this.ucLocalWizardSummary_Load);
            // 
            // LocalRestoreWizard
            // 
            this.BackColor = Color.White;
            this.Controls.Add(this.ucAxAxLocalBackup);
            this.Controls.Add(this.ucBackupSummary);
            this.Controls.Add(this.ucScheduleSet);
            this.Controls.Add(this.ucBackupTime);
            this.Name = "LocalRestoreWizard";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize) (this.ucAxAxLocalBackup)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer component container is disposed here; the child controls are
            // disposed by the base UserControl through its Controls collection.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Setting the foreground color passes it on to all four child controls as well as this
        /// control.
        /// </summary>
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
                this.ucBackupTime.ForeColor = value;
                this.ucScheduleSet.ForeColor = value;
                ucAxAxLocalBackup.ForeColor = value;
                this.ucBackupSummary.ForeColor = value;
            }
        }
    }
}
