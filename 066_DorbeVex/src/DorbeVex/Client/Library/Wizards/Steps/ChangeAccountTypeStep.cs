using System.Windows.Forms;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Domain;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters.Core;
using DorbeVex.Client.Library.MVP.Views.Core;
using DorbeVex.Client.Library.Properties;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The set-up wizard's account type page: the account stays as it is or changes to Ultrasafe or
    /// Ultrasafe Max; Ultrasafe Max needs a passphrase, typed twice. Submit changes the type through
    /// the account (the server is told first).
    /// </summary>
    public class ChangeAccountTypeStep : WizardStep<IBackupsetContext>
    {
        public Account Account
        {
            get { return StepContext.Account; }
        }

        public SecurityType NewType { get; set; }

        public string PassPhrase { get; set; }

        public string ConfirmPassPhrase { get; set; }

        public override bool IsValid
        {
            get
            {
                if (NewType != SecurityType.UltrasafeMax) return true;
                return !string.IsNullOrEmpty(PassPhrase) && PassPhrase == ConfirmPassPhrase;
            }
        }

        public override void Init()
        {
            base.Init();
            NewType = Account.SecurityType;
        }

        public override void Submit()
        {
            Account.ChangeAccountType(NewType, PassPhrase);
        }

        public override IWizardStepPresenter GetPresenter()
        {
            var view = new ChangeAccountTypeStepView();
            var presenter = new ChangeAccountTypeStepPresenter(this);
            view.Presenter = presenter;
            return presenter;
        }
    }

    /// <summary>
    /// The account type choice as three flags; an SSO account keeps the server's key, so only
    /// Regular is open to it.
    /// </summary>
    public class ChangeAccountTypeStepPresenter : WizardStepPresenter<ChangeAccountTypeStep, IWizardStepView>, IChangeAccountTypeStepPresenter
    {
        public ChangeAccountTypeStepPresenter(ChangeAccountTypeStep step) : base(step)
        {
        }

        private void Choose(SecurityType type, bool chosen)
        {
            if (!chosen) return;
            Step.NewType = type;
            OnPropertyChanged("IsValid");
        }

        public bool ToRegular
        {
            get { return Step.NewType == SecurityType.Regular; }
            set { Choose(SecurityType.Regular, value); }
        }

        public bool ToRegularEnabled
        {
            get { return true; }
        }

        public bool ToUltrasafe
        {
            get { return Step.NewType == SecurityType.Ultrasafe; }
            set { Choose(SecurityType.Ultrasafe, value); }
        }

        public bool ToUltrasafeEnabled
        {
            get { return !Step.Account.Credentials.IsBySso; }
        }

        public bool ToUltrasafeMax
        {
            get { return Step.NewType == SecurityType.UltrasafeMax; }
            set { Choose(SecurityType.UltrasafeMax, value); }
        }

        public bool ToUltrasafeMaxEnabled
        {
            get { return !Step.Account.Credentials.IsBySso; }
        }

        public string PassPhrase
        {
            get { return Step.PassPhrase; }
            set { Step.PassPhrase = value; OnPropertyChanged("IsValid"); }
        }

        public string ConfirmPassPhrase
        {
            get { return Step.ConfirmPassPhrase; }
            set { Step.ConfirmPassPhrase = value; OnPropertyChanged("IsValid"); }
        }

        public override string this[string columnName]
        {
            get
            {
                if (!ToUltrasafeMax) return null;
                if (columnName == "PassPhrase" && string.IsNullOrEmpty(PassPhrase))
                    return Resources.OptionsChangeAccountType_btnApplyChanges_Click_Please_enter_passphrase_Msg;
                if (columnName == "ConfirmPassPhrase" && PassPhrase != ConfirmPassPhrase)
                    return Resources.OptionsChangeAccountType_btnApplyChanges_Click_Confirm_passphrase_mismatch_Msg;
                return null;
            }
        }
    }

    /// <summary>
    /// The account type page in plainest form: three choices and the passphrase twice.
    /// </summary>
    public class ChangeAccountTypeStepView : ViewUserControl<ChangeAccountTypeStepPresenter>, IWizardStepView
    {
        private readonly RadioButton rbRegular = new RadioButton { Name = "rbRegular", Text = SecurityType.Regular.ToString(), Top = 0, Width = 300 };
        private readonly RadioButton rbUltrasafe = new RadioButton { Name = "rbUltrasafe", Text = SecurityType.Ultrasafe.ToString(), Top = 25, Width = 300 };
        private readonly RadioButton rbUltrasafeMax = new RadioButton { Name = "rbUltrasafeMax", Text = SecurityType.UltrasafeMax.ToString(), Top = 50, Width = 300 };
        private readonly TextBox txtPassPhrase = new TextBox { Name = "txtPassPhrase", Top = 80, Width = 300, UseSystemPasswordChar = true };
        private readonly TextBox txtConfirmPassPhrase = new TextBox { Name = "txtConfirmPassPhrase", Top = 110, Width = 300, UseSystemPasswordChar = true };

        public ChangeAccountTypeStepView()
        {
            Controls.AddRange(new Control[] { rbRegular, rbUltrasafe, rbUltrasafeMax, txtPassPhrase, txtConfirmPassPhrase });
            rbRegular.CheckedChanged += (s, e) => Presenter.ToRegular = rbRegular.Checked;
            rbUltrasafe.CheckedChanged += (s, e) => Presenter.ToUltrasafe = rbUltrasafe.Checked;
            rbUltrasafeMax.CheckedChanged += (s, e) => Presenter.ToUltrasafeMax = rbUltrasafeMax.Checked;
            txtPassPhrase.TextChanged += (s, e) => Presenter.PassPhrase = txtPassPhrase.Text;
            txtConfirmPassPhrase.TextChanged += (s, e) => Presenter.ConfirmPassPhrase = txtConfirmPassPhrase.Text;
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            rbRegular.Checked = Presenter.ToRegular;
            rbUltrasafe.Checked = Presenter.ToUltrasafe;
            rbUltrasafeMax.Checked = Presenter.ToUltrasafeMax;
            rbUltrasafe.Enabled = Presenter.ToUltrasafeEnabled;
            rbUltrasafeMax.Enabled = Presenter.ToUltrasafeMaxEnabled;
        }

        public bool DoShowInstruction
        {
            get { return true; }
        }
    }
}
