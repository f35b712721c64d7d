/*
 * A Windows Forms user control that edits one schedule entry, held as a TaskTimeBase, through
 * radio buttons for the frequency, combo boxes for the hour interval, weekday and day of month,
 * and time pickers for the start and an optional end. Every input change handler ends in
 * SetAndValidateTimes. That method rebuilds taskTimeFilter from the controls, raises
 * TaskTimeChanged, and flags the end-time picker when the result is not valid. Assigning Task runs
 * the other way and pushes the object into the controls. The change events this raises can rebuild
 * taskTimeFilter again. The last-index fields carry combo selections into each rebuild.
 */
namespace DorbeVex.Client.Library.UI.UserControls
{
  using System;
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using System.Threading;
  using System.Windows.Forms;

  using VALSAFEN.Integration.Scheduler2;
  using VALSAFEN.Integration.Scheduler2.TaskTimes;
  using VALSAFEN.Client.Core.Settings;

  using DorbeVex.Client.Library.Core.TaskSheduler;
  using DorbeVex.Client.Library.UI.Controls;
  using DorbeVex.Common;

  using DaysOfTheWeek = Microsoft.Win32.TaskScheduler.DaysOfTheWeek;

  /// <summary>  Class for wrap existing control and set it's properties</summary>
  public class ValsafenSheduleEdit : VALSAFENUserControl
  {
    /// <summary>Existing TaskTimeChanged delegate</summary>
    /// <param name="taskTime"/>
    /// <returns/>
    public delegate void TaskTimeChangedEventHandler(TaskTimeBase taskTime);

    /// <summary>
    /// <c>TaskTimeChanged</c> event implementation.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062", Justification = "caller (VS) checks parameter")]
    public event TaskTimeChangedEventHandler TaskTimeChanged
    {
      add
      {
        // Lock-free subscribe: read the current delegate, combine, and publish only if no other
        // thread replaced the field meanwhile; otherwise retry with the fresh value.
        TaskTimeChangedEventHandler current;
        TaskTimeChangedEventHandler combined;
        do
        {
          current = taskTimeChanged;
          combined = (TaskTimeChangedEventHandler)Delegate.Combine(current, value);
        }
        while ((object)Interlocked.CompareExchange(ref taskTimeChanged, combined, current) != (object)current);
      }
      remove
      {
        // Same compare-exchange retry loop as add, so concurrent unsubscribes never lose each
        // other's changes.
        TaskTimeChangedEventHandler current;
        TaskTimeChangedEventHandler reduced;
        do
        {
          current = taskTimeChanged;
          reduced = (TaskTimeChangedEventHandler)Delegate.Remove(current, value);
        }
        while ((object)Interlocked.CompareExchange(ref taskTimeChanged, reduced, current) != (object)current);
      }
    }

    /// <summary>
    /// Last selected index of each combo box. TaskObjectFromControls reads these rather than
    /// SelectedIndex, so each SelectedIndexChanged handler must update its field before rebuilding.
    /// </summary>
    private int dayNumberLastIndex;
    private int daysOfWeekLastIndex;
    private int hoursLastIndex;

    /// <summary>
    /// Schedule task wrapper object.
    /// </summary>
    private TaskTimeBase taskTimeFilter;

    /// <summary>
    /// Shedule direction
    /// </summary>
    private FlowDirection tlpScheduleLayout;

    /// <summary>
    /// Notify about TaskTime changed.
    /// </summary>
    private TaskTimeChangedEventHandler taskTimeChanged;

    private RadioButton rbWeekday;
    private RadioButton rbMonthly;
    private RadioButton rbWeekly;
    private RadioButton rbDaily;
    private TableLayoutPanel tlpRadioButtons;
    private TableLayoutPanel tableLayoutPanel3;

    /// <summary>Day of month combobox</summary>
    protected SilentComboBox cmbDayNumber;

    private Label lDailyTime;

    /// <summary>Day start time</summary>
    protected DateTimePicker dtpStartTime;
    private Label lDayOfMonth;

    /// <summary>Hours interval combobox</summary>
    protected SilentComboBox cmbHours;

    /// <summary>Days of week combobox</summary>
    protected SilentComboBox cmbDayOfWeeks;

    private TableLayoutPanel tableLayoutPanel4;
    private Label lHours;
    private Label label4;
    private Label lCustomDailyTime;

    /// <summary>
    /// When checked, the end-time picker takes part in the schedule; when unchecked, the built
    /// object gets default(DateTime) as its end.
    /// </summary>
    private CheckBox checkBox2;

    /// <summary>Errors provider component</summary>
    private ErrorProvider errorProvider1;

    /// <summary>Control component container</summary>
    private IContainer components;
    private Label label6;
    private TableLayoutPanel tlpCustomDailyTime;

    /// <summary>Day end time</summary>
    protected DateTimePicker dtpEndTime;
    private Label lCustom;
    /// <summary>
    /// These three group boxes are moved between table cells by the FlowDirection setter.
    /// </summary>
    private CustomDrawGroupBox gbScheduleType;
    private CustomDrawGroupBox gbScheduleCrontab;
    private CustomDrawGroupBox gbScheduleTime;
    private TableLayoutPanel tlpSchedule;

    /// <summary>
    /// Class initialization
    /// </summary>
    public ValsafenSheduleEdit()
    {
      // Starts as an empty handler so the event has a target even before anyone subscribes.
      this.taskTimeChanged = (TaskTimeChangedEventHandler)((taskTime) => { });
      this.InitializeComponent();

      // The pickers begin at the current time cut to whole minutes, with the end one hour later;
      // e.g. 14:37:52 gives 14:37 and 15:37. These assignments already raise ValueChanged and
      // trigger rebuilds.
      dtpStartTime.Value = TrimSeconds(DateTime.Now);
      dtpEndTime.Value = dtpStartTime.Value.AddHours(1d);
      this.cmbHours.SelectedIndex = 0;
      this.cmbDayNumber.SelectedIndex = 0;

      // Weekday names come in the UI culture's DayNames order, which begins with Sunday, so index
      // 0 is Sunday. The weekly conversions in TaskObjectFromControls and TaskObjectToControls
      // both rely on this index order.
      foreach (string day in System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat.DayNames)
      {
        this.cmbDayOfWeeks.Items.Add(day);
      }

      this.cmbDayOfWeeks.SelectedIndex = 0;

      // A null sender skips the radio-button guard, so the enabled states are set for the
      // frequency chosen in the designer, and a first object is built.
      this.ParameterChanged_SwitchEnableControls(null, EventArgs.Empty);
      // Records the indexes explicitly so the fields match the combos whether or not the selection
      // handlers ran.
      this.hoursLastIndex = cmbHours.SelectedIndex;
      this.daysOfWeekLastIndex = cmbDayOfWeeks.SelectedIndex;
      this.dayNumberLastIndex = cmbDayNumber.SelectedIndex;
    }

    private Frequency GetScheduleType()
    {
      // The radio-to-frequency mapping here must stay the exact inverse of SetScheduleType:
      // rbMonthly is Hourly, rbWeekday is Daily, rbWeekly is Weekly, rbDaily is Monthly. It throws
      // when no button is checked.
      if (rbMonthly.Checked)
      {
        return Frequency.Hourly;
      }
      else if (rbWeekday.Checked)
      {
        return Frequency.Daily;
      }
      else if (rbWeekly.Checked)
      {
        return Frequency.Weekly;
      }
      else if (rbDaily.Checked)
      {
        return Frequency.Monthly;
      }
      else
      {
        throw new NotSupportedException("Not supported schedule type specified");
      }
    }

    private void SetScheduleType(Frequency sheduleType)
    {
      // Checking a radio button unchecks its siblings and fires
      // ParameterChanged_SwitchEnableControls, which rebuilds the task from whatever the other
      // controls hold at that moment.
      switch (sheduleType)
      {
        case Frequency.Hourly:
          rbMonthly.Checked = true;
          break;
        case Frequency.Daily:
          rbWeekday.Checked = true;
          break;
        case Frequency.Weekly:
          rbWeekly.Checked = true;
          break;
        case Frequency.Monthly:
          rbDaily.Checked = true;
          break;
        default:
          throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Gets or sets layout direction for schedule options
    /// </summary>
    public FlowDirection FlowDirection
    {
      get
      {
        return this.tlpScheduleLayout;
      }

      set
      {
        // TopDown puts the time group in row 0 beside the type group, and moves the combo group
        // below, spanning two columns, with an auto-sized first row. Any other value lays all
        // three groups side by side in row 0, with the first row fixed at 125.
        if (value == FlowDirection.TopDown)
        {
          this.tableLayoutPanel4.SetColumn(this.gbScheduleTime, 1);
          this.tableLayoutPanel4.SetRow(this.gbScheduleTime, 0);
          
          this.tableLayoutPanel4.SetColumn(this.gbScheduleCrontab, 0);
          this.tableLayoutPanel4.SetRow(this.gbScheduleCrontab, 1);
          this.tableLayoutPanel4.SetColumnSpan(this.gbScheduleCrontab, 2);
          this.gbScheduleCrontab.Dock = DockStyle.Left;
          this.tableLayoutPanel4.RowStyles[0].SizeType = SizeType.AutoSize;
        }
        else
        {
          this.tableLayoutPanel4.SetColumn(this.gbScheduleTime, 2);
          this.tableLayoutPanel4.SetRow(this.gbScheduleTime, 0);
          
          this.tableLayoutPanel4.SetColumn(this.gbScheduleCrontab, 1);
          this.tableLayoutPanel4.SetRow(this.gbScheduleCrontab, 0);
          this.tableLayoutPanel4.SetColumnSpan(this.gbScheduleCrontab, 1);
          this.gbScheduleCrontab.Dock = DockStyle.Fill;
          this.tableLayoutPanel4.RowStyles[0].Height = 125f;
          this.tableLayoutPanel4.RowStyles[0].SizeType = SizeType.Absolute;
        }

        // The getter only echoes this stored value; until the setter runs it returns the enum's
        // default, while the designer layout matches the side-by-side branch.
        this.tlpScheduleLayout = value;
      }
    }

    private void ParameterChanged_SwitchEnableControls(object sender, EventArgs e)
    {
      // CheckedChanged fires on both the button being unchecked and the one being checked;
      // ignoring the unchecked one avoids a second rebuild per switch.
      if (sender is RadioButton && !(sender as RadioButton).Checked)
      {
        return;
      }

      switch (this.GetScheduleType())
      {
        // Hourly uses only the interval combo, so every time input is disabled. The other
        // frequencies enable the start time and the end-time checkbox, and enable the end picker
        // only while that checkbox is checked.
        case Frequency.Hourly:
          this.cmbHours.Enabled = true;
          this.dtpStartTime.Enabled = false;
          this.dtpEndTime.Enabled = false;
          this.checkBox2.Enabled = false;
          this.cmbDayOfWeeks.Enabled = false;
          this.cmbDayNumber.Enabled = false;

          break;
        case Frequency.Daily:
          this.cmbHours.Enabled = false;
          this.dtpStartTime.Enabled = true;
          this.dtpEndTime.Enabled = this.checkBox2.Checked;
          this.checkBox2.Enabled = true;
          this.cmbDayOfWeeks.Enabled = false;
          this.cmbDayNumber.Enabled = false;

          break;
        case Frequency.Weekly:
          this.cmbHours.Enabled = false;
          this.dtpStartTime.Enabled = true;
          this.dtpEndTime.Enabled = this.checkBox2.Checked;
          this.checkBox2.Enabled = true;
          this.cmbDayOfWeeks.Enabled = true;
          this.cmbDayNumber.Enabled = false;

          break;
        case Frequency.Monthly:
          this.cmbHours.Enabled = false;
          this.dtpStartTime.Enabled = true;
          this.dtpEndTime.Enabled = this.checkBox2.Checked;
          this.checkBox2.Enabled = true;
          this.cmbDayOfWeeks.Enabled = false;
          this.cmbDayNumber.Enabled = true;

          break;
        default:
          throw new NotSupportedException();
      }

      this.SetAndValidateTimes();
    }

    private void TaskObjectFromControls()
    {
      // Keeps the previous object so the event below fires only when the rebuilt object compares
      // unequal to it.
      TaskTimeBase resultTask = this.taskTimeFilter;

      // default(DateTime) stands for no end time; TaskObjectToControls reads it the same way when
      // it sets the checkbox.
      var endTime = new DateTime();
      // In the designer a fixed "HH:mm" format is used in place of ApplicationSettings.TimeFormat.
      string timeFormat = DesignerDetector.IsComponentInDesignMode(this) ? "HH:mm" : ApplicationSettings.TimeFormat;

      if (this.checkBox2.Checked)
      {
        // The end time keeps its date, hour and minute but drops seconds and milliseconds.
        endTime = new DateTime(
          this.dtpEndTime.Value.Year,
          this.dtpEndTime.Value.Month,
          this.dtpEndTime.Value.Day,
          this.dtpEndTime.Value.Hour,
          this.dtpEndTime.Value.Minute,
          0);
      }

      switch (this.GetScheduleType())
      {
        case Frequency.Hourly:
          // Combo indexes are zero-based and the schedule values one-based: hour index 0 gives
          // interval 1 and index 11 gives 12. Day-of-month index 30 gives day 31, and weekday
          // index 0 gives 1.
          this.taskTimeFilter = new TaskTimeHourly(this.hoursLastIndex + 1);
          break;
        case Frequency.Daily:
          this.taskTimeFilter = new TaskTimeDaily(this.dtpStartTime.Value, timeFormat, endTime);
          break;
        case Frequency.Weekly:
          this.taskTimeFilter = new TaskTimeWeekly(
            this.dtpStartTime.Value,
            this.daysOfWeekLastIndex + 1,
            endTime);
          break;
        case Frequency.Monthly:
          this.taskTimeFilter = new TaskTimeMonthly(
            this.dtpStartTime.Value,
            this.dayNumberLastIndex + 1,
            endTime: endTime);
          break;
        default:
          throw new NotSupportedException();
      }

      if (this.taskTimeFilter != resultTask)
      {
        // Copying the delegate first means a concurrent unsubscribe cannot change it between the
        // null check and the call.
        TaskTimeChangedEventHandler taskTimeChangedTemp = this.taskTimeChanged;

        if (taskTimeChangedTemp != null)
        {
          taskTimeChangedTemp(this.taskTimeFilter);
        }
      }
    }

    /// <summary>
    /// Returns the given time with seconds and milliseconds cut off.
    /// </summary>
    /// <param name="time">Time to trim</param>
    /// <returns>Time with zero seconds</returns>
    private static DateTime TrimSeconds(DateTime time)
    {
      // Example: 09:15:42.300 becomes 09:15:00.000 on the same date.
      return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
    }

    /// <summary>
    /// Gets or sets TaskTime object for schedule.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public TaskTimeBase Task
    {
      get
      {
        return taskTimeFilter;
      }

      set
      {
        // Null and an object equal to the current one are ignored, so the controls are not
        // rewritten and no rebuild starts.
        if (value == null || value == taskTimeFilter)
        {
          return;
        }

        taskTimeFilter = value;
        this.TaskObjectToControls(value);
      }
    }

    private void TaskObjectToControls(TaskTimeBase task)
    {
      // The radio button is set first. Each later control assignment can fire a handler that
      // rebuilds taskTimeFilter from partly updated controls, so Task may end up holding a new
      // object built from the controls rather than the one assigned.
      this.SetScheduleType(task.TaskFrequency);
      var startTime = new DateTime();
      var endTime = new DateTime();

      switch (task.TaskFrequency)
      {
        case Frequency.Hourly:
          // Expects an interval of 1 to 12; anything else gives a SelectedIndex outside the
          // combo's 12 items.
          this.cmbHours.SelectedIndex = ((TaskTimeHourly)task).HourInterval - 1;
          break;
        case Frequency.Daily:
          var taskDaily = (TaskTimeDaily)task;

          // Only a one-day interval can be shown here, so other intervals are rejected.
          if (taskDaily.DaysInterval != 1)
          {
            throw new NotSupportedException();
          }

          startTime = taskDaily.StartTime;
          endTime = taskDaily.EndTime;
          break;
        case Frequency.Weekly:
          var taskWeekly = (TaskTimeWeekly)task;

          // Only a single weekday is accepted; a combined flag set has no combo entry and throws.
          switch (taskWeekly.WeekDays)
          {
            case DaysOfTheWeek.Monday:
            case DaysOfTheWeek.Tuesday:
            case DaysOfTheWeek.Wednesday:
            case DaysOfTheWeek.Thursday:
            case DaysOfTheWeek.Friday:
            case DaysOfTheWeek.Saturday:
            case DaysOfTheWeek.Sunday:
              break;
            default:
              throw new NotSupportedException();
          }

          startTime = taskWeekly.StartTime;
          endTime = taskWeekly.EndTime;

          // GetOneDayNumber minus one must land on the same index order as the culture day names
          // filled in by the constructor.
          this.cmbDayOfWeeks.SelectedIndex = TaskTimeWeekly.GetOneDayNumber(taskWeekly.WeekDays) - 1;
          break;
        case Frequency.Monthly:
          var taskMonthly = (TaskTimeMonthly)task;

          // Expects DayOfMonth 1 to 31, matching the 31 combo entries.
          this.cmbDayNumber.SelectedIndex = taskMonthly.DayOfMonth - 1;
          startTime = taskMonthly.StartTime;
          endTime = taskMonthly.EndTime;
          break;
        default:
          throw new NotSupportedException();
      }

      // Default times are skipped because they mean absent, and a DateTimePicker cannot hold a
      // date before its MinDate anyway; the pickers keep their current values.
      if (startTime != new DateTime())
      {
        this.dtpStartTime.Value = startTime;
      }

      if (endTime != new DateTime())
      {
        this.dtpEndTime.Value = endTime;
      }

      // A real end time turns the checkbox on, and through its handler enables the end picker.
      this.checkBox2.Checked = endTime != new DateTime();
    }

    private void CmbHours_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.hoursLastIndex = this.cmbHours.SelectedIndex;
      this.SetAndValidateTimes();
    }

    private void CmbDayOfWeeks_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.daysOfWeekLastIndex = this.cmbDayOfWeeks.SelectedIndex;
      this.SetAndValidateTimes();
    }

    private void CmbDayNumber_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.dayNumberLastIndex = this.cmbDayNumber.SelectedIndex;
      this.SetAndValidateTimes();
    }

    private void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
      this.CheckBox2_EnabledChanged(sender, e);
    }

    private void CheckBox2_EnabledChanged(object sender, EventArgs e)
    {
      // The end picker works only when the checkbox is both checked and enabled. Hourly disables
      // the checkbox and so the picker too, and that change raises another rebuild through
      // DtpEndTime_EnabledChanged.
      this.dtpEndTime.Enabled = this.checkBox2.Checked && this.checkBox2.Enabled;

      this.SetAndValidateTimes();
    }

    private void DtpStartTime_ValueChanged(object sender, EventArgs e)
    {
      this.SetAndValidateTimes();
    }

    private void DtpEndTime_ValueChanged(object sender, EventArgs e)
    {
      this.SetAndValidateTimes();
    }

    private void DtpEndTime_EnabledChanged(object sender, EventArgs e)
    {
      this.SetAndValidateTimes();
    }

    private void SetAndValidateTimes()
    {
      // Rebuilds first, so IsValid is checked on the object built from the current control values.
      this.TaskObjectFromControls();

      // The error is shown only while the whole control is enabled; otherwise, or when valid,
      // every error on this control is cleared.
      if (!this.Task.IsValid && this.Enabled)
      {
        this.errorProvider1.SetError(
          this.dtpEndTime,
          Resources.ValsafenSheduleEdit_SetAndValidateTimes_End_Time_cannot_be_equal_to_Start_Time);
      }
      else
      {
        this.errorProvider1.Clear();
      }
    }

    /// <summary>
    /// Designer layout: texts and combo items come from resources, 12 hour entries and 31 day
    /// entries. Initial Checked and Value settings happen before the handlers are attached, so they
    /// raise nothing into this class.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValsafenSheduleEdit));
      this.tlpRadioButtons = new System.Windows.Forms.TableLayoutPanel();
      this.rbMonthly = new System.Windows.Forms.RadioButton();
      this.rbWeekday = new System.Windows.Forms.RadioButton();
      this.rbWeekly = new System.Windows.Forms.RadioButton();
      this.rbDaily = new System.Windows.Forms.RadioButton();
      this.tlpCustomDailyTime = new System.Windows.Forms.TableLayoutPanel();
      this.lCustomDailyTime = new System.Windows.Forms.Label();
      this.lHours = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.lDailyTime = new System.Windows.Forms.Label();
      this.cmbHours = new DorbeVex.Client.Library.UI.Controls.SilentComboBox();
      this.cmbDayNumber = new DorbeVex.Client.Library.UI.Controls.SilentComboBox();
      this.cmbDayOfWeeks = new DorbeVex.Client.Library.UI.Controls.SilentComboBox();
      this.dtpStartTime = new System.Windows.Forms.DateTimePicker();
      this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
      this.dtpEndTime = new System.Windows.Forms.DateTimePicker();
      this.lCustom = new System.Windows.Forms.Label();
      this.lDayOfMonth = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.checkBox2 = new System.Windows.Forms.CheckBox();
      this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
      this.tlpSchedule = new System.Windows.Forms.TableLayoutPanel();
      this.gbScheduleType = new DorbeVex.Client.Library.UI.Controls.CustomDrawGroupBox();
      this.gbScheduleCrontab = new DorbeVex.Client.Library.UI.Controls.CustomDrawGroupBox();
      this.gbScheduleTime = new DorbeVex.Client.Library.UI.Controls.CustomDrawGroupBox();
      this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
      this.tlpRadioButtons.SuspendLayout();
      this.tlpCustomDailyTime.SuspendLayout();
      this.tableLayoutPanel3.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
      this.gbScheduleType.SuspendLayout();
      this.gbScheduleCrontab.SuspendLayout();
      this.gbScheduleTime.SuspendLayout();
      this.tableLayoutPanel4.SuspendLayout();
      this.SuspendLayout();
      // 
      // tlpRadioButtons
      // 
      resources.ApplyResources(this.tlpRadioButtons, "tlpRadioButtons");
      this.tlpRadioButtons.Controls.Add(this.rbMonthly, 0, 1);
      this.tlpRadioButtons.Controls.Add(this.rbWeekly, 0, 3);
      this.tlpRadioButtons.Controls.Add(this.rbWeekday, 0, 2);
      this.tlpRadioButtons.Controls.Add(this.rbDaily, 0, 4);
      this.tlpRadioButtons.Name = "tlpRadioButtons";
      // 
      // rbMonthly
      // 
      resources.ApplyResources(this.rbMonthly, "rbMonthly");
      this.rbMonthly.Name = "rbMonthly";
      this.rbMonthly.CheckedChanged += new System.EventHandler(this.ParameterChanged_SwitchEnableControls);
      // 
      // rbWeekday
      // 
      resources.ApplyResources(this.rbWeekday, "rbWeekday");
      this.rbWeekday.Checked = true;
      this.rbWeekday.Name = "rbWeekday";
      this.rbWeekday.TabStop = true;
      this.rbWeekday.CheckedChanged += new System.EventHandler(this.ParameterChanged_SwitchEnableControls);
      // 
      // rbWeekly
      // 
      resources.ApplyResources(this.rbWeekly, "rbWeekly");
      this.rbWeekly.Name = "rbWeekly";
      this.rbWeekly.CheckedChanged += new System.EventHandler(this.ParameterChanged_SwitchEnableControls);
      // 
      // rbDaily
      // 
      resources.ApplyResources(this.rbDaily, "rbDaily");
      this.rbDaily.Name = "rbDaily";
      this.rbDaily.CheckedChanged += new System.EventHandler(this.ParameterChanged_SwitchEnableControls);
      // 
      // tlpCustomDailyTime
      // 
      resources.ApplyResources(this.tlpCustomDailyTime, "tlpCustomDailyTime");
      this.tlpCustomDailyTime.Controls.Add(this.lCustomDailyTime, 0, 1);
      this.tlpCustomDailyTime.Controls.Add(this.lHours, 0, 2);
      this.tlpCustomDailyTime.Controls.Add(this.label6, 2, 1);
      this.tlpCustomDailyTime.Controls.Add(this.lDailyTime, 0, 3);
      this.tlpCustomDailyTime.Controls.Add(this.cmbHours, 1, 1);
      this.tlpCustomDailyTime.Controls.Add(this.cmbDayNumber, 1, 3);
      this.tlpCustomDailyTime.Controls.Add(this.cmbDayOfWeeks, 1, 2);
      this.tlpCustomDailyTime.Name = "tlpCustomDailyTime";
      // 
      // lCustomDailyTime
      // 
      resources.ApplyResources(this.lCustomDailyTime, "lCustomDailyTime");
      this.lCustomDailyTime.Name = "lCustomDailyTime";
      // 
      // lHours
      // 
      resources.ApplyResources(this.lHours, "lHours");
      this.lHours.Name = "lHours";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // lDailyTime
      // 
      resources.ApplyResources(this.lDailyTime, "lDailyTime");
      this.lDailyTime.Name = "lDailyTime";
      // 
      // cmbHours
      // 
      this.cmbHours.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.cmbHours, "cmbHours");
      this.cmbHours.Items.AddRange(new object[] {
            resources.GetString("cmbHours.Items"),
            resources.GetString("cmbHours.Items1"),
            resources.GetString("cmbHours.Items2"),
            resources.GetString("cmbHours.Items3"),
            resources.GetString("cmbHours.Items4"),
            resources.GetString("cmbHours.Items5"),
            resources.GetString("cmbHours.Items6"),
            resources.GetString("cmbHours.Items7"),
            resources.GetString("cmbHours.Items8"),
            resources.GetString("cmbHours.Items9"),
            resources.GetString("cmbHours.Items10"),
            resources.GetString("cmbHours.Items11")});
      this.cmbHours.Name = "cmbHours";
      this.cmbHours.SelectedIndexChanged += new System.EventHandler(this.CmbHours_SelectedIndexChanged);
      // 
      // cmbDayNumber
      // 
      this.tlpCustomDailyTime.SetColumnSpan(this.cmbDayNumber, 2);
      resources.ApplyResources(this.cmbDayNumber, "cmbDayNumber");
      this.cmbDayNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbDayNumber.Items.AddRange(new object[] {
            resources.GetString("cmbDayNumber.Items"),
            resources.GetString("cmbDayNumber.Items1"),
            resources.GetString("cmbDayNumber.Items2"),
            resources.GetString("cmbDayNumber.Items3"),
            resources.GetString("cmbDayNumber.Items4"),
            resources.GetString("cmbDayNumber.Items5"),
            resources.GetString("cmbDayNumber.Items6"),
            resources.GetString("cmbDayNumber.Items7"),
            resources.GetString("cmbDayNumber.Items8"),
            resources.GetString("cmbDayNumber.Items9"),
            resources.GetString("cmbDayNumber.Items10"),
            resources.GetString("cmbDayNumber.Items11"),
            resources.GetString("cmbDayNumber.Items12"),
            resources.GetString("cmbDayNumber.Items13"),
            resources.GetString("cmbDayNumber.Items14"),
            resources.GetString("cmbDayNumber.Items15"),
            resources.GetString("cmbDayNumber.Items16"),
            resources.GetString("cmbDayNumber.Items17"),
            resources.GetString("cmbDayNumber.Items18"),
            resources.GetString("cmbDayNumber.Items19"),
            resources.GetString("cmbDayNumber.Items20"),
            resources.GetString("cmbDayNumber.Items21"),
            resources.GetString("cmbDayNumber.Items22"),
            resources.GetString("cmbDayNumber.Items23"),
            resources.GetString("cmbDayNumber.Items24"),
            resources.GetString("cmbDayNumber.Items25"),
            resources.GetString("cmbDayNumber.Items26"),
            resources.GetString("cmbDayNumber.Items27"),
            resources.GetString("cmbDayNumber.Items28"),
            resources.GetString("cmbDayNumber.Items29"),
            resources.GetString("cmbDayNumber.Items30")});
      this.cmbDayNumber.Name = "cmbDayNumber";
      this.cmbDayNumber.SelectedIndexChanged += new System.EventHandler(this.CmbDayNumber_SelectedIndexChanged);
      // 
      // cmbDayOfWeeks
      // 
      this.tlpCustomDailyTime.SetColumnSpan(this.cmbDayOfWeeks, 2);
      resources.ApplyResources(this.cmbDayOfWeeks, "cmbDayOfWeeks");
      this.cmbDayOfWeeks.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbDayOfWeeks.Name = "cmbDayOfWeeks";
      this.cmbDayOfWeeks.SelectedIndexChanged += new System.EventHandler(this.CmbDayOfWeeks_SelectedIndexChanged);
      // 
      // dtpStartTime
      // 
      resources.ApplyResources(this.dtpStartTime, "dtpStartTime");
      this.dtpStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
      this.dtpStartTime.Name = "dtpStartTime";
      this.dtpStartTime.ShowUpDown = true;
      this.dtpStartTime.Value = new System.DateTime(2007, 2, 16, 0, 0, 0, 0);
      this.dtpStartTime.ValueChanged += new System.EventHandler(this.DtpStartTime_ValueChanged);
      // 
      // tableLayoutPanel3
      // 
      resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
      this.tableLayoutPanel3.Controls.Add(this.dtpEndTime, 1, 3);
      this.tableLayoutPanel3.Controls.Add(this.lCustom, 0, 2);
      this.tableLayoutPanel3.Controls.Add(this.dtpStartTime, 1, 1);
      this.tableLayoutPanel3.Controls.Add(this.lDayOfMonth, 0, 1);
      this.tableLayoutPanel3.Controls.Add(this.label4, 0, 3);
      this.tableLayoutPanel3.Controls.Add(this.checkBox2, 1, 2);
      this.tableLayoutPanel3.Name = "tableLayoutPanel3";
      // 
      // dtpEndTime
      // 
      resources.ApplyResources(this.dtpEndTime, "dtpEndTime");
      this.dtpEndTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
      this.dtpEndTime.Name = "dtpEndTime";
      this.dtpEndTime.ShowUpDown = true;
      this.dtpEndTime.Value = new System.DateTime(2007, 2, 16, 0, 0, 0, 0);
      this.dtpEndTime.ValueChanged += new System.EventHandler(this.DtpEndTime_ValueChanged);
      this.dtpEndTime.EnabledChanged += new System.EventHandler(this.DtpEndTime_EnabledChanged);
      // 
      // lCustom
      // 
      resources.ApplyResources(this.lCustom, "lCustom");
      this.lCustom.Name = "lCustom";
      // 
      // lDayOfMonth
      // 
      resources.ApplyResources(this.lDayOfMonth, "lDayOfMonth");
      this.lDayOfMonth.Name = "lDayOfMonth";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // checkBox2
      // 
      resources.ApplyResources(this.checkBox2, "checkBox2");
      this.checkBox2.Name = "checkBox2";
      this.checkBox2.UseVisualStyleBackColor = true;
      this.checkBox2.CheckedChanged += new System.EventHandler(this.CheckBox2_CheckedChanged);
      this.checkBox2.EnabledChanged += new System.EventHandler(this.CheckBox2_EnabledChanged);
      // 
      // errorProvider1
      // 
      this.errorProvider1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
      this.errorProvider1.ContainerControl = this;
      // 
      // tlpSchedule
      // 
      resources.ApplyResources(this.tlpSchedule, "tlpSchedule");
      this.tlpSchedule.Name = "tlpSchedule";
      // 
      // gbScheduleType
      // 
      resources.ApplyResources(this.gbScheduleType, "gbScheduleType");
      this.gbScheduleType.Controls.Add(this.tlpRadioButtons);
      this.gbScheduleType.Name = "gbScheduleType";
      this.gbScheduleType.TabStop = false;
      // 
      // gbScheduleCrontab
      // 
      resources.ApplyResources(this.gbScheduleCrontab, "gbScheduleCrontab");
      this.gbScheduleCrontab.Controls.Add(this.tlpCustomDailyTime);
      this.gbScheduleCrontab.Name = "gbScheduleCrontab";
      this.gbScheduleCrontab.TabStop = false;
      // 
      // gbScheduleTime
      // 
      resources.ApplyResources(this.gbScheduleTime, "gbScheduleTime");
      this.gbScheduleTime.Controls.Add(this.tableLayoutPanel3);
      this.gbScheduleTime.Name = "gbScheduleTime";
      this.gbScheduleTime.TabStop = false;
      // 
      // tableLayoutPanel4
      // 
      resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
      this.tableLayoutPanel4.Controls.Add(this.gbScheduleTime, 2, 0);
      this.tableLayoutPanel4.Controls.Add(this.gbScheduleCrontab, 1, 0);
      this.tableLayoutPanel4.Controls.Add(this.gbScheduleType, 0, 0);
      this.tableLayoutPanel4.Name = "tableLayoutPanel4";
      // 
      // ValsafenSheduleEdit
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Controls.Add(this.tableLayoutPanel4);
      this.Controls.Add(this.tlpSchedule);
      this.Name = "ValsafenSheduleEdit";
      this.tlpRadioButtons.ResumeLayout(false);
      this.tlpRadioButtons.PerformLayout();
      this.tlpCustomDailyTime.ResumeLayout(false);
      this.tlpCustomDailyTime.PerformLayout();
      this.tableLayoutPanel3.ResumeLayout(false);
      this.tableLayoutPanel3.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
      this.gbScheduleType.ResumeLayout(false);
      this.gbScheduleType.PerformLayout();
      this.gbScheduleCrontab.ResumeLayout(false);
      this.gbScheduleCrontab.PerformLayout();
      this.gbScheduleTime.ResumeLayout(false);
      this.gbScheduleTime.PerformLayout();
      this.tableLayoutPanel4.ResumeLayout(false);
      this.tableLayoutPanel4.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    /// <summary>
    /// <c>Dispose</c>
    /// </summary>
    /// <param name="disposing"/>
    [SuppressMessage(
      "Microsoft.Design",
      "CA1062",
      Justification = "Reviewed. It is checked inside If. Suppression is OK here.")]
    [SuppressMessage("Microsoft.Usage", "CA2213", Justification = "Designer generated code.")]
    protected override void Dispose(bool disposing)
    {
      // The components container owns errorProvider1; child controls are disposed by the base
      // Control.Dispose.
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
