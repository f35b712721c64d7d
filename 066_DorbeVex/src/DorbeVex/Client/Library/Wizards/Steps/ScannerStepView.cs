using System.Windows.Forms;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Views.Core;
using DorbeVex.Client.Library.UI;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The scanner step's page in plainest form: a check box a kind of file, where to look, and
    /// "do not scan", each bound to the presenter.
    /// </summary>
    public class ScannerStepView : ViewUserControl<IScannerStepPresenter>, IScannerStepView
    {
        private readonly FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };

        public ScannerStepView()
        {
            Controls.Add(panel);
        }

        public bool DoShowInstruction
        {
            get { return true; }
        }

        protected override void OnPresenterConnected(IScannerStepPresenter presenter)
        {
            AddCheckBox("Documents", "ScanDocs");
            AddCheckBox("Images", "ScanImages");
            AddCheckBox("Music", "ScanMusic");
            AddCheckBox("Videos", "ScanVideo");
            AddCheckBox("Custom", "ScanCustom");
            AddCheckBox("Personal folders only", "JustPersonalFolders");
            AddCheckBox("Do not scan", "DoNotScan");
        }

        private void AddCheckBox(string text, string property)
        {
            var box = new CheckBox { Text = text, Name = "chk" + property, AutoSize = true };
            box.DataBindings.Add("Checked", Presenter, property, false, DataSourceUpdateMode.OnPropertyChanged);
            panel.Controls.Add(box);
        }

        public bool ShowScanResults(SmartScannerAccumulator[] accumulators)
        {
            using (var form = new FrmSmartScannerResults(accumulators))
            {
                return form.ShowDialog(this) == DialogResult.OK;
            }
        }

        public bool ShowAdvancedOptions(SmartScannerSettings settings)
        {
            return false;
        }
    }
}
