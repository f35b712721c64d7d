using System.Diagnostics;
using System.Windows.Forms;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Views.Core;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The finish step's page in plainest form: a link to the account's page, opened in the
    /// browser.
    /// </summary>
    public class FinishStepView : ViewUserControl<IFinishStepPresenter>, IWizardStepView
    {
        private readonly LinkLabel link = new LinkLabel { Name = "lnkAccount", Text = "Your account", Dock = DockStyle.Top };

        public FinishStepView()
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
