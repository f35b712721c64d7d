using System.Windows.Forms;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Secure;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters.Core;
using DorbeVex.Client.Library.MVP.Views.Core;
using DorbeVex.Client.Library.Properties;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The set-up wizard's passphrase page: an Ultrasafe Max account's key is built from its
    /// passphrase, so the passphrase is asked for and checked against the server before backing
    /// up; other accounts pass it without input.
    /// </summary>
    public class ConfirmPassPhraseStep : WizardStep<IBackupsetContext>
    {
        public Account Account
        {
            get { return StepContext.Account; }
        }

        public string PassPhrase { get; set; }

        private bool NeedsPassPhrase
        {
            get { return Account.SecurityType == SecurityType.UltrasafeMax; }
        }

        public override bool IsValid
        {
            get { return !NeedsPassPhrase || !string.IsNullOrEmpty(PassPhrase); }
        }

        public override void Submit()
        {
            if (!NeedsPassPhrase) return;
            var passPhraseEncrypted = ProtectString.Protect(PassPhrase);
            Account.VerifyPassPhrase(passPhraseEncrypted);
            Account.PassPhraseEncrypted = passPhraseEncrypted;
        }

        public override IWizardStepPresenter GetPresenter()
        {
            var view = new ConfirmPassPhraseStepView();
            var presenter = new ConfirmPassPhraseStepPresenter(this);
            view.Presenter = presenter;
            return presenter;
        }
    }

    public class ConfirmPassPhraseStepPresenter : WizardStepPresenter<ConfirmPassPhraseStep, IWizardStepView>, IConfirmPassPhraseStepPresenter
    {
        public ConfirmPassPhraseStepPresenter(ConfirmPassPhraseStep step) : base(step)
        {
        }

        public string PassPhrase
        {
            get { return Step.PassPhrase; }
            set { Step.PassPhrase = value; OnPropertyChanged("IsValid"); }
        }

        public override string this[string columnName]
        {
            get
            {
                if (columnName == "PassPhrase" && !Step.IsValid)
                    return Resources.OptionsChangeAccountType_btnApplyChanges_Click_Please_enter_passphrase_Msg;
                return null;
            }
        }
    }

    /// <summary>
    /// The passphrase page in plainest form: one hidden text box.
    /// </summary>
    public class ConfirmPassPhraseStepView : ViewUserControl<ConfirmPassPhraseStepPresenter>, IWizardStepView
    {
        private readonly TextBox txtPassPhrase = new TextBox { Name = "txtPassPhrase", Width = 300, UseSystemPasswordChar = true };

        public ConfirmPassPhraseStepView()
        {
            Controls.Add(txtPassPhrase);
            txtPassPhrase.TextChanged += (s, e) => Presenter.PassPhrase = txtPassPhrase.Text;
        }

        public bool DoShowInstruction
        {
            get { return true; }
        }
    }
}
