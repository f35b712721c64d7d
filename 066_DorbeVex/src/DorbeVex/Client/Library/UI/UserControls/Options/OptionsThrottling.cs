/*
 * Provides an options page for two bandwidth limits: a daily transfer cap stored in MB and a speed
 * limit stored in Kb/s, applied either always or within a chosen day and time window. The
 * constructor fills the unit lists, reads the account settings and loads them into the controls.
 * EndEdit copies every control back to the settings and saves them; it asks the agent to reload
 * only when a speed or schedule value changed. CancelEdit reloads from settings. ValidateOption
 * checks the lower bounds and marks the unit combo boxes through an ErrorProvider; it reruns
 * whenever the speed value or speed unit changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core;
using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI.UserControls.Options
{
    public class OptionsThrottling : VALSAFENUserControl, IEditableObject, IOptionsPage
    {
        // Sizeof unit index = 0: MB, index = 1: GB
        const string MB = "MB";
        const string GB = "GB";
        /// <summary>
        /// These unit strings must equal the UnitId values added in InitializeSizeUnitList, because
        /// the selected unit is identified by SizeUnitItem.ToString, which returns UnitId.
        /// </summary>
        const string _kbPerSecond = "Kb/s";
        const string _mbPerSecond = "Mb/s";
        /// <summary>
        /// Used only in EndEdit, to request a throttling reload.
        /// </summary>
        readonly IAgentServiceClient _agentServiceClient;
        /// <summary>
        /// LoadSettings and IsAgentRestartRequired read this object, and EndEdit writes to it.
        /// </summary>
        readonly IUserSettings _userSettings;
        readonly ErrorProvider _errorProvider;
        private IContainer components;
        private Panel pnlSpeedThrottlingCheckBox;
        private Controls.WeekDaySelector cboSpeedWorkdayFrom;
        private Controls.WeekDaySelector cboSpeedWorkdayTo;
        private Panel panel3;
        private Panel pnlSpeedThrottling;
        private Label label13;
        private Panel pnlThrottling;
        private Label label12;
        private ComboBox cboSizeUnit;
        private Label label10;
        private NumericUpDown tbxAllowedSize;
        private Panel pnlMaxTransferUsageCheckBox;
        private CheckBox cbxThrottlingEnabled;
        private Panel panel1;
        private CheckBox cbxSpeedThrottlingEnabled;
        private ComboBox cboSpeedThrottlingSpeedType;
        private Label label8;
        private NumericUpDown tbxSpeedAllowedSize;
        private Label lblThrottlingCaption;
        private TableLayoutPanel tableLayoutPanel2;
        private Label label14;
        private DateTimePicker dtpSpeedFromWorktimeHours;
        private DateTimePicker dtpSpeedToWorktimeHours;
        private Label label15;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label17;
        private RadioButton rbtnSpecialTime;
        private RadioButton rbtnAlways;

        public OptionsThrottling(IAgentServiceClient agentServiceClient)
        {
            _agentServiceClient = agentServiceClient;
            InitializeComponent();
            // In design mode the page stops here, so _userSettings and _errorProvider remain null
            // and no settings are loaded.
            if (System.Design.Mode)
                return;

            // Must run before LoadSettings, since SelectComboItem can only select items that
            // already exist.
            InitializeSizeUnitList();

            _errorProvider = new ErrorProvider(this)
            {
                BlinkStyle = ErrorBlinkStyle.NeverBlink
            };
            _userSettings = Account.Settings;

            // Only hides the speed section; LoadSettings still fills it and EndEdit still writes
            // its values back.
            if (!Account.EnabledFeatures.BandwidthThrottling)
            {
                pnlSpeedThrottlingCheckBox.Visible = false;
                pnlSpeedThrottling.Visible = false;
            }
            LoadSettings();

            // Binds the picker panel's Enabled to the radio button, so days and times are editable
            // only when the scheduled option is chosen.
            SpecialTimePicker.DataBindings.Add("Enabled", rbtnSpecialTime, "Checked");
        }

        public string Caption
        {
            get { return lblThrottlingCaption.Text; }
            set { lblThrottlingCaption.Text = value; }
        }

        public void BeginEdit()
        {
        }

        private System.Windows.Forms.Panel SpecialTimePicker;

        /// <summary>
        /// The combos show UnitName through DisplayMember, while code compares UnitId.
        /// </summary>
        public void InitializeSizeUnitList()
        {
            var item1 = new SizeUnitItem
            {
                UnitId = MB,
                UnitName = Properties.Resources.OptionsThrottling_InitializeSizeUnitList_MB
            };

            cboSizeUnit.Items.Add(item1);

            var item2 = new SizeUnitItem
            {
                UnitId = GB,
                UnitName = Properties.Resources.OptionsThrottling_InitializeSizeUnitList_GB
            };

            cboSizeUnit.Items.Add(item2);

            var item3 = new SizeUnitItem
            {
                UnitId = _kbPerSecond,
                UnitName = Properties.Resources.OptionsSpeedThrottling_InitializeSizeUnitList_KbS
            };

            cboSpeedThrottlingSpeedType.Items.Add(item3);

            var item4 = new SizeUnitItem
            {
                UnitId = _mbPerSecond,
                UnitName = Properties.Resources.OptionsSpeedThrottling_InitializeSizeUnitList_MbS
            };

            cboSpeedThrottlingSpeedType.Items.Add(item4);
        }

        private void LoadSettings()
        {
            cbxThrottlingEnabled.Checked = _userSettings.ThrottlingEnabled;

            if (_userSettings.ThrottleAlways)
            {
                rbtnAlways.Checked = true;
            }
            else
            {
                rbtnSpecialTime.Checked = true;
            }

            cboSpeedWorkdayFrom.Value = _userSettings.ThrottleFromDay;
            cboSpeedWorkdayTo.Value = _userSettings.ThrottleToDay;

            // Times are stored as milliseconds since midnight, so 32,400,000 is shown as 09:00
            // today.
            dtpSpeedFromWorktimeHours.Value = DateTime.Today.AddMilliseconds(_userSettings.ThrottleFromTime);
            dtpSpeedToWorktimeHours.Value = DateTime.Today.AddMilliseconds(_userSettings.ThrottleToTime);

            var bandwidth = _userSettings.ThrottlingMbPerDay;
            // Whole multiples of 1024 are shown in GB, so 2048 becomes 2 GB, while 1500 and 0 stay
            // in MB. A value above the control's Maximum of 1048576 makes the assignment throw.
            if (bandwidth > 0 && bandwidth % 1024 == 0)
            {
                tbxAllowedSize.Value = (decimal)(bandwidth) / 1024;

                SelectComboItem(cboSizeUnit, GB);
            }
            else
            {
                tbxAllowedSize.Value = bandwidth;
                SelectComboItem(cboSizeUnit, MB);
            }

            cbxSpeedThrottlingEnabled.Checked = _userSettings.SpeedThrottlingEnabled;

            var speedBandwidth = _userSettings.SpeedThrottlingKbPerSecond;
            // Same rule for speed: 1024 is shown as 1 Mb/s, and 512 stays 512 Kb/s.
            if (speedBandwidth > 0 && speedBandwidth % 1024 == 0)
            {
                tbxSpeedAllowedSize.Value = (decimal)(speedBandwidth) / 1024;

                SelectComboItem(cboSpeedThrottlingSpeedType, _mbPerSecond);
            }
            else
            {
                tbxSpeedAllowedSize.Value = speedBandwidth;
                SelectComboItem(cboSpeedThrottlingSpeedType, _kbPerSecond);
            }

            // Called explicitly because CheckedChanged does not fire when the loaded value equals
            // the current one.
            UpdateControlsState();
        }

        /// <summary>
        /// Matches on ToString, which is UnitId; when nothing matches, the current selection is
        /// left unchanged.
        /// </summary>
        private void SelectComboItem(ComboBox comboBox, string unitId)
        {
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if (comboBox.Items[i].ToString().Equals(unitId))
                {
                    comboBox.SelectedIndex = i;
                    break;
                }
            }
        }

        public void EndEdit()
        {
            // Must be computed before the settings are overwritten below, since it compares the
            // stored values with the controls.
            var agentRestartIsRequired = IsAgentRestartRequired();

            _userSettings.ThrottlingEnabled = cbxThrottlingEnabled.Checked;
            _userSettings.ThrottlingMbPerDay = GetBandwidthMbPerDay();

            _userSettings.ThrottleAlways = rbtnAlways.Checked;
            _userSettings.ThrottleFromDay = cboSpeedWorkdayFrom.Value;
            _userSettings.ThrottleToDay = cboSpeedWorkdayTo.Value;

            // TimeOfDay is less than 86,400,000 ms, so the cast to int cannot overflow.
            _userSettings.ThrottleFromTime = (int)dtpSpeedFromWorktimeHours.Value.TimeOfDay.TotalMilliseconds;
            _userSettings.ThrottleToTime = (int)dtpSpeedToWorktimeHours.Value.TimeOfDay.TotalMilliseconds;

            _userSettings.SpeedThrottlingEnabled = cbxSpeedThrottlingEnabled.Checked;
            _userSettings.SpeedThrottlingKbPerSecond = GetSpeedBandwidthKbPerSecond();

            // Saving happens before, and independently of, the reload request, so the values
            // persist even if the agent is offline.
            _userSettings.Save();

            try
            {
                // Changes to the daily cap alone are not part of this check and do not trigger a
                // reload.
                if (agentRestartIsRequired)
                {
                    _agentServiceClient.ReloadThrottlingSettings();
                }
            }
            catch (AgentOfflineException)
            {
                // Agent is offline, so we cannot connect and reload the settings
            }
        }

        /// <summary>
        /// Returns true if any speed or schedule field in the controls differs from the stored
        /// settings.
        /// </summary>
        private bool IsAgentRestartRequired()
        {
            return _userSettings.SpeedThrottlingEnabled != cbxSpeedThrottlingEnabled.Checked
                   || _userSettings.SpeedThrottlingKbPerSecond != GetSpeedBandwidthKbPerSecond()
                   || _userSettings.ThrottleAlways != rbtnAlways.Checked
                   || _userSettings.ThrottleFromDay != cboSpeedWorkdayFrom.Value
                   || _userSettings.ThrottleToDay != cboSpeedWorkdayTo.Value
                   || _userSettings.ThrottleFromTime != (int)dtpSpeedFromWorktimeHours.Value.TimeOfDay.TotalMilliseconds
                   || _userSettings.ThrottleToTime != (int)dtpSpeedToWorktimeHours.Value.TimeOfDay.TotalMilliseconds;
        }

        /// <summary>
        /// Truncates the control value to a whole number and converts GB to MB, so 3 GB gives 3072.
        /// Returns 0 when no unit is selected.
        /// </summary>
        private long GetBandwidthMbPerDay()
        {
            if (cboSizeUnit.SelectedItem == null)
            {
                return 0;
            }

            long bandwidth = (long)tbxAllowedSize.Value;
            if (cboSizeUnit.SelectedItem.ToString().Equals(GB))
            {
                bandwidth *= 1024;
            }

            return bandwidth;
        }

        /// <summary>
        /// Also returns 0 for blank text; otherwise 2 Mb/s gives 2048 Kb/s.
        /// </summary>
        private long GetSpeedBandwidthKbPerSecond()
        {
            if (cboSpeedThrottlingSpeedType.SelectedItem is null || string.IsNullOrWhiteSpace(tbxSpeedAllowedSize.Text))
            {
                return 0;
            }

            var bandwidth = (long)tbxSpeedAllowedSize.Value;
            if (cboSpeedThrottlingSpeedType.SelectedItem.ToString().Equals(_mbPerSecond))
            {
                bandwidth *= 1024;
            }

            return bandwidth;
        }

        /// <summary>
        /// Discards edits by reloading every control from the stored settings.
        /// </summary>
        public void CancelEdit()
        {
            LoadSettings();
        }

        private void OnThrottlingCheckedChanged(object sender, EventArgs e)
        {
            UpdateControlsState();
        }

        /// <summary>
        /// Shared by both enable checkboxes; each checkbox enables its own panel.
        /// </summary>
        private void UpdateControlsState()
        {
            pnlThrottling.Enabled = cbxThrottlingEnabled.Checked;
            pnlSpeedThrottling.Enabled = cbxSpeedThrottlingEnabled.Checked;
        }

        /// <summary>
        /// Both errors are cleared first so that a fixed field loses its error mark. Returns an
        /// empty string when there are no errors, otherwise the messages separated by line breaks.
        /// </summary>
        public string ValidateOption()
        {
            List<string> erroMessages = new List<string>();

            _errorProvider.SetError(cboSizeUnit, string.Empty);
            _errorProvider.SetError(cboSpeedThrottlingSpeedType, string.Empty);

            if (cbxThrottlingEnabled.Checked)
            {
                long bandwidth = GetBandwidthMbPerDay();

                // A cap of 0 is accepted, so 50 MB fails while 0 MB and 1 GB (1024) pass.
                if (bandwidth > 0 && bandwidth < 100)
                {
                    string error = string.Format(Resources.OptionsThrottling_ValidateOption_Please_set_daily_traffic_limit_to_at_least_MB_FOrmatMsg, 100);
                    erroMessages.Add(error);
                    _errorProvider.SetError(cboSizeUnit, error);
                }
            }

            if (cbxSpeedThrottlingEnabled.Checked)
            {
                long speedBandwidth = GetSpeedBandwidthKbPerSecond();

                // Unlike the daily cap, 0 fails here too; 100 Kb/s (the control's initial value)
                // fails, and 1 Mb/s (1024) passes.
                if (speedBandwidth >= 0 && speedBandwidth < 128)
                {
                    var error = string.Format(Resources.OptionsThrottling_ValidateOption_Please_set_speed_bandwitdth_limit_to_at_least_Kb_FOrmatMsg, 128);
                    erroMessages.Add(error);
                    _errorProvider.SetError(cboSpeedThrottlingSpeedType, error);
                }
            }

            return string.Join(Environment.NewLine, erroMessages.ToArray());
        }

        /// <summary>
        /// Revalidates on every change so the error mark tracks the current input.
        /// </summary>
        private void OnSpeedAllowedSizeValueChanged(object sender, EventArgs e)
        {
            ValidateOption();
        }

        private void OnSpeedTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateOption();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. rbtnAlways starts checked, and both numeric boxes start at 100 with a
        /// maximum of 1048576. The speed box's KeyPress handler swallows the culture's decimal
        /// separator, so only whole numbers can be typed.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(OptionsThrottling));
            this.pnlSpeedThrottlingCheckBox = new System.Windows.Forms.Panel();
            this.cbxSpeedThrottlingEnabled = new System.Windows.Forms.CheckBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.pnlSpeedThrottling = new System.Windows.Forms.Panel();
            this.SpecialTimePicker = new System.Windows.Forms.Panel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.label14 = new System.Windows.Forms.Label();
            this.dtpSpeedFromWorktimeHours = new System.Windows.Forms.DateTimePicker();
            this.dtpSpeedToWorktimeHours = new System.Windows.Forms.DateTimePicker();
            this.label15 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cboSpeedWorkdayFrom = new DorbeVex.Client.Library.UI.Controls.WeekDaySelector();
            this.label17 = new System.Windows.Forms.Label();
            this.cboSpeedWorkdayTo = new DorbeVex.Client.Library.UI.Controls.WeekDaySelector();
            this.rbtnSpecialTime = new System.Windows.Forms.RadioButton();
            this.rbtnAlways = new System.Windows.Forms.RadioButton();
            this.label13 = new System.Windows.Forms.Label();
            this.cboSpeedThrottlingSpeedType = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.tbxSpeedAllowedSize = new System.Windows.Forms.NumericUpDown();
            this.pnlThrottling = new System.Windows.Forms.Panel();
            this.label12 = new System.Windows.Forms.Label();
            this.cboSizeUnit = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.tbxAllowedSize = new System.Windows.Forms.NumericUpDown();
            this.pnlMaxTransferUsageCheckBox = new System.Windows.Forms.Panel();
            this.cbxThrottlingEnabled = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblThrottlingCaption = new System.Windows.Forms.Label();
            this.pnlSpeedThrottlingCheckBox.SuspendLayout();
            this.pnlSpeedThrottling.SuspendLayout();
            this.SpecialTimePicker.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbxSpeedAllowedSize)).BeginInit();
            this.pnlThrottling.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbxAllowedSize)).BeginInit();
            this.pnlMaxTransferUsageCheckBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlSpeedThrottlingCheckBox
            // 
            this.pnlSpeedThrottlingCheckBox.Controls.Add(this.cbxSpeedThrottlingEnabled);
            this.pnlSpeedThrottlingCheckBox.Controls.Add(this.panel3);
            resources.ApplyResources(this.pnlSpeedThrottlingCheckBox, "pnlSpeedThrottlingCheckBox");
            this.pnlSpeedThrottlingCheckBox.Name = "pnlSpeedThrottlingCheckBox";
            // 
            // cbxSpeedThrottlingEnabled
            // 
            resources.ApplyResources(this.cbxSpeedThrottlingEnabled, "cbxSpeedThrottlingEnabled");
            this.cbxSpeedThrottlingEnabled.Name = "cbxSpeedThrottlingEnabled";
            this.cbxSpeedThrottlingEnabled.UseVisualStyleBackColor = true;
            this.cbxSpeedThrottlingEnabled.CheckedChanged += new System.EventHandler(this.OnThrottlingCheckedChanged);
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // pnlSpeedThrottling
            // 
            this.pnlSpeedThrottling.Controls.Add(this.SpecialTimePicker);
            this.pnlSpeedThrottling.Controls.Add(this.rbtnSpecialTime);
            this.pnlSpeedThrottling.Controls.Add(this.rbtnAlways);
            this.pnlSpeedThrottling.Controls.Add(this.label13);
            this.pnlSpeedThrottling.Controls.Add(this.cboSpeedThrottlingSpeedType);
            this.pnlSpeedThrottling.Controls.Add(this.label8);
            this.pnlSpeedThrottling.Controls.Add(this.tbxSpeedAllowedSize);
            resources.ApplyResources(this.pnlSpeedThrottling, "pnlSpeedThrottling");
            this.pnlSpeedThrottling.Name = "pnlSpeedThrottling";
            // 
            // SpecialTimePicker
            // 
            this.SpecialTimePicker.Controls.Add(this.tableLayoutPanel2);
            this.SpecialTimePicker.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.SpecialTimePicker, "SpecialTimePicker");
            this.SpecialTimePicker.Name = "SpecialTimePicker";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.label14, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.dtpSpeedFromWorktimeHours, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.dtpSpeedToWorktimeHours, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this.label15, 2, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // dtpSpeedFromWorktimeHours
            // 
            this.dtpSpeedFromWorktimeHours.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            resources.ApplyResources(this.dtpSpeedFromWorktimeHours, "dtpSpeedFromWorktimeHours");
            this.dtpSpeedFromWorktimeHours.Name = "dtpSpeedFromWorktimeHours";
            this.dtpSpeedFromWorktimeHours.ShowUpDown = true;
            // 
            // dtpSpeedToWorktimeHours
            // 
            this.dtpSpeedToWorktimeHours.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            resources.ApplyResources(this.dtpSpeedToWorktimeHours, "dtpSpeedToWorktimeHours");
            this.dtpSpeedToWorktimeHours.Name = "dtpSpeedToWorktimeHours";
            this.dtpSpeedToWorktimeHours.ShowUpDown = true;
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.cboSpeedWorkdayFrom, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label17, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.cboSpeedWorkdayTo, 2, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // cboSpeedWorkdayFrom
            // 
            this.cboSpeedWorkdayFrom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboSpeedWorkdayFrom, "cboSpeedWorkdayFrom");
            this.cboSpeedWorkdayFrom.Name = "cboSpeedWorkdayFrom";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // cboSpeedWorkdayTo
            // 
            this.cboSpeedWorkdayTo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSpeedWorkdayTo.FormattingEnabled = true;
            resources.ApplyResources(this.cboSpeedWorkdayTo, "cboSpeedWorkdayTo");
            this.cboSpeedWorkdayTo.Name = "cboSpeedWorkdayTo";
            // 
            // rbtnSpecialTime
            // 
            resources.ApplyResources(this.rbtnSpecialTime, "rbtnSpecialTime");
            this.rbtnSpecialTime.Name = "rbtnSpecialTime";
            this.rbtnSpecialTime.UseVisualStyleBackColor = true;
            // 
            // rbtnAlways
            // 
            resources.ApplyResources(this.rbtnAlways, "rbtnAlways");
            this.rbtnAlways.Checked = true;
            this.rbtnAlways.Name = "rbtnAlways";
            this.rbtnAlways.TabStop = true;
            this.rbtnAlways.UseVisualStyleBackColor = true;
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // cboSpeedThrottlingSpeedType
            // 
            this.cboSpeedThrottlingSpeedType.DisplayMember = "UnitName";
            this.cboSpeedThrottlingSpeedType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSpeedThrottlingSpeedType.FormattingEnabled = true;
            resources.ApplyResources(this.cboSpeedThrottlingSpeedType, "cboSpeedThrottlingSpeedType");
            this.cboSpeedThrottlingSpeedType.Name = "cboSpeedThrottlingSpeedType";
            this.cboSpeedThrottlingSpeedType.SelectedIndexChanged += new System.EventHandler(this.OnSpeedTypeSelectedIndexChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // tbxSpeedAllowedSize
            // 
            resources.ApplyResources(this.tbxSpeedAllowedSize, "tbxSpeedAllowedSize");
            this.tbxSpeedAllowedSize.Maximum = new decimal(new int[] {
            1048576,
            0,
            0,
            0});
            this.tbxSpeedAllowedSize.Name = "tbxSpeedAllowedSize";
            this.tbxSpeedAllowedSize.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.tbxSpeedAllowedSize.ValueChanged += new System.EventHandler(this.OnSpeedAllowedSizeValueChanged);
            this.tbxSpeedAllowedSize.KeyPress += (sender, e) =>
            {
                var defaultSeparator = Convert.ToChar(
                                             System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                if (e.KeyChar == defaultSeparator)
                {
                    e.Handled = true;
                }
            };
            // 
            // pnlThrottling
            // 
            this.pnlThrottling.Controls.Add(this.label12);
            this.pnlThrottling.Controls.Add(this.cboSizeUnit);
            this.pnlThrottling.Controls.Add(this.label10);
            this.pnlThrottling.Controls.Add(this.tbxAllowedSize);
            resources.ApplyResources(this.pnlThrottling, "pnlThrottling");
            this.pnlThrottling.Name = "pnlThrottling";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // cboSizeUnit
            // 
            this.cboSizeUnit.DisplayMember = "UnitName";
            this.cboSizeUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSizeUnit.FormattingEnabled = true;
            resources.ApplyResources(this.cboSizeUnit, "cboSizeUnit");
            this.cboSizeUnit.Name = "cboSizeUnit";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // tbxAllowedSize
            // 
            resources.ApplyResources(this.tbxAllowedSize, "tbxAllowedSize");
            this.tbxAllowedSize.Maximum = new decimal(new int[] {
            1048576,
            0,
            0,
            0});
            this.tbxAllowedSize.Name = "tbxAllowedSize";
            this.tbxAllowedSize.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // pnlMaxTransferUsageCheckBox
            // 
            this.pnlMaxTransferUsageCheckBox.Controls.Add(this.cbxThrottlingEnabled);
            this.pnlMaxTransferUsageCheckBox.Controls.Add(this.panel1);
            resources.ApplyResources(this.pnlMaxTransferUsageCheckBox, "pnlMaxTransferUsageCheckBox");
            this.pnlMaxTransferUsageCheckBox.Name = "pnlMaxTransferUsageCheckBox";
            // 
            // cbxThrottlingEnabled
            // 
            resources.ApplyResources(this.cbxThrottlingEnabled, "cbxThrottlingEnabled");
            this.cbxThrottlingEnabled.Name = "cbxThrottlingEnabled";
            this.cbxThrottlingEnabled.UseVisualStyleBackColor = true;
            this.cbxThrottlingEnabled.CheckedChanged += new System.EventHandler(this.OnThrottlingCheckedChanged);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // lblThrottlingCaption
            // 
            resources.ApplyResources(this.lblThrottlingCaption, "lblThrottlingCaption");
            this.lblThrottlingCaption.Name = "lblThrottlingCaption";
            // 
            // OptionsThrottling
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlThrottling);
            this.Controls.Add(this.pnlMaxTransferUsageCheckBox);
            this.Controls.Add(this.pnlSpeedThrottling);
            this.Controls.Add(this.pnlSpeedThrottlingCheckBox);
            this.Controls.Add(this.lblThrottlingCaption);
            this.Name = "OptionsThrottling";
            this.pnlSpeedThrottlingCheckBox.ResumeLayout(false);
            this.pnlSpeedThrottlingCheckBox.PerformLayout();
            this.pnlSpeedThrottling.ResumeLayout(false);
            this.pnlSpeedThrottling.PerformLayout();
            this.SpecialTimePicker.ResumeLayout(false);
            this.SpecialTimePicker.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbxSpeedAllowedSize)).EndInit();
            this.pnlThrottling.ResumeLayout(false);
            this.pnlThrottling.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbxAllowedSize)).EndInit();
            this.pnlMaxTransferUsageCheckBox.ResumeLayout(false);
            this.pnlMaxTransferUsageCheckBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    /// <summary>
    /// A combo box entry whose ToString returns UnitId, which is the key SelectComboItem and the
    /// bandwidth getters compare against.
    /// </summary>
    internal class SizeUnitItem
    {
        private string _unitId;
        private string _unitName;

        public SizeUnitItem()
        {
        }

        public string UnitId
        {
            get { return _unitId; }
            set { _unitId = value; }
        }

        public string UnitName
        {
            get { return _unitName; }
            set { _unitName = value; }
        }

        public override string ToString()
        {
            return UnitId;
        }
    }
}
