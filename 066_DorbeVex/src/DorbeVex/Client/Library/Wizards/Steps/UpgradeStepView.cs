using System.Diagnostics;
using System.Windows.Forms;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Views.Core;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The upgrade step's page in plainest form: a link to the upgrade page, opened in the
    /// browser.
    /// </summary>
    public class UpgradeStepView : ViewUserControl<IUpgradeStepPresenter>, IWizardStepView
    {
        private readonly LinkLabel link = new LinkLabel { Name = "lnkUpgrade", Text = "Upgrade your account", Dock = DockStyle.Top };

        public UpgradeStepView()
        {
            Controls.Add(link);
            link.LinkClicked += (s, e) => Process.Start(Presenter.Url);
        }

        public bool DoShowInstruction
        {
            get { return true; }
        }
    }
}
