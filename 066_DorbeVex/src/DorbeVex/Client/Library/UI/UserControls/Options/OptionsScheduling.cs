/*
 * Options page with four check boxes bound to the user's scheduling settings: run missed tasks,
 * wake the PC, start on AC power only and pause when AC power is lost. LoadSettings fills them on
 * construction and on CancelEdit. EndEdit writes them back, saves, and asks the agent service to
 * reload its scheduling settings when either power option changed. ValidateOption accepts every
 * input.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.UI.Controls;
using IContainer = System.ComponentModel.IContainer;

namespace DorbeVex.Client.Library.UI.UserControls.Options
{
    public class OptionsScheduling: VALSAFENUserControl, IEditableObject, IOptionsPage
    {
        private readonly IUserSettings userSettings;
        private readonly IAgentServiceClient agentServiceClient;

        private IContainer components = null;
        private Label label1;
        private TableLayoutPanel tableLayoutPanel1;
        private CheckBox pauseIfACPowerLostCheckBox;
        private CheckBox onACPowerOnlyCheckBox;
        private CheckBox wakePCToStartTasksCheckBox;
        private CheckBox runMissedTasksCheckBox;
        private Panel panel1;
        private Label label2;
        private Label label3;
        private Label label4;

        public OptionsScheduling(IAgentServiceClient agentServiceClient)
        {
            // The agent client is stored before InitializeComponent and the design-mode check, so
            // it is set even in the designer.
            this.agentServiceClient = agentServiceClient;
            this.InitializeComponent();

            if (System.Design.Mode)
                return;

            this.userSettings = Global.Account.Settings;
            this.LoadSettings();
        }

        public string Caption
        {
            get { return this.label1.Text; }
            set { this.label1.Text = value; }
        }

        private void LoadSettings()
        {
            this.runMissedTasksCheckBox.Checked = this.userSettings.SchedulingSettings.RunMissedTasks;
            this.wakePCToStartTasksCheckBox.Checked = this.userSettings.SchedulingSettings.WakePCToStartTasks;
            this.onACPowerOnlyCheckBox.Checked = this.userSettings.SchedulingSettings.StartOnACPowerOnly;
            this.pauseIfACPowerLostCheckBox.Checked = this.userSettings.SchedulingSettings.PauseIfACPowerLost;
        }

        public void BeginEdit()
        {
        }

        public void EndEdit()
        {
            ISchedulingSettings before = this.userSettings.SchedulingSettings;

            // The flag is computed before the assignments below, so it compares the stored values
            // with the new ones. Turning on only RunMissedTasks leaves it false, while toggling
            // StartOnACPowerOnly sets it true.
            bool reloadScheduleSettings = ((before.PauseIfACPowerLost != this.pauseIfACPowerLostCheckBox.Checked) ||
                                           (before.StartOnACPowerOnly != this.onACPowerOnlyCheckBox.Checked));

            this.userSettings.SchedulingSettings.RunMissedTasks = this.runMissedTasksCheckBox.Checked;
            this.userSettings.SchedulingSettings.WakePCToStartTasks = this.wakePCToStartTasksCheckBox.Checked;
            this.userSettings.SchedulingSettings.StartOnACPowerOnly = this.onACPowerOnlyCheckBox.Checked;
            this.userSettings.SchedulingSettings.PauseIfACPowerLost = this.pauseIfACPowerLostCheckBox.Checked;
            // Settings are saved before the agent is contacted, so they persist even if the reload
            // call fails.
            this.userSettings.Save();

            // An offline agent is ignored: the saved settings stay, and EndEdit returns normally.
            try
            {
                if (reloadScheduleSettings)
                    this.agentServiceClient.ReloadSchedulingSettings();
            }
            catch (AgentOfflineException)
            { }
        }

        public void CancelEdit()
        {
            this.LoadSettings();
        }

        /// <summary>
        /// No check applies to these options, so the empty string reports no errors.
        /// </summary>
        public string ValidateOption()
        {
            return string.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The table puts a label in row 0, the four check boxes in rows 1 to 4 and two more labels
        /// in rows 5 and 6.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsScheduling));
            this.label1 = new Label();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label4 = new Label();
            this.label3 = new Label();
            this.pauseIfACPowerLostCheckBox = new CheckBox();
            this.onACPowerOnlyCheckBox = new CheckBox();
            this.wakePCToStartTasksCheckBox = new CheckBox();
            this.runMissedTasksCheckBox = new CheckBox();
            this.label2 = new Label();
            this.panel1 = new Panel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.pauseIfACPowerLostCheckBox, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.onACPowerOnlyCheckBox, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.wakePCToStartTasksCheckBox, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.runMissedTasksCheckBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // pauseIfACPowerLostCheckBox
            // 
            resources.ApplyResources(this.pauseIfACPowerLostCheckBox, "pauseIfACPowerLostCheckBox");
            this.pauseIfACPowerLostCheckBox.Name = "pauseIfACPowerLostCheckBox";
            this.pauseIfACPowerLostCheckBox.UseVisualStyleBackColor = true;
            // 
            // onACPowerOnlyCheckBox
            // 
            resources.ApplyResources(this.onACPowerOnlyCheckBox, "onACPowerOnlyCheckBox");
            this.onACPowerOnlyCheckBox.Name = "onACPowerOnlyCheckBox";
            this.onACPowerOnlyCheckBox.UseVisualStyleBackColor = true;
            // 
            // wakePCToStartTasksCheckBox
            // 
            resources.ApplyResources(this.wakePCToStartTasksCheckBox, "wakePCToStartTasksCheckBox");
            this.wakePCToStartTasksCheckBox.Name = "wakePCToStartTasksCheckBox";
            this.wakePCToStartTasksCheckBox.UseVisualStyleBackColor = true;
            // 
            // runMissedTasksCheckBox
            // 
            resources.ApplyResources(this.runMissedTasksCheckBox, "runMissedTasksCheckBox");
            this.runMissedTasksCheckBox.Name = "runMissedTasksCheckBox";
            this.runMissedTasksCheckBox.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.Gray;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // OptionsScheduling
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label1);
            this.Name = "OptionsScheduling";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
