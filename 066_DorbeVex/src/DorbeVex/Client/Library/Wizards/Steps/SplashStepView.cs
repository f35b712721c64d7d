using System.Windows.Forms;
using Global = VALSAFEN.Client.Core.Global;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Views.Core;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The splash page in plainest form: the branded application caption.
    /// </summary>
    public class SplashStepView : ViewUserControl<SplashStepPresenter>, IWizardStepView
    {
        public SplashStepView()
        {
            Controls.Add(new Label { Name = "lblCaption", Text = Global.RebrandingHolder.ApplicationCaptionBranded, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
        }

        public bool DoShowInstruction
        {
            get { return false; }
        }
    }
}
