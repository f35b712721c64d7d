using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Views.Core;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The sign-in step's page in plainest form: the sign-in fields (and the administrator's login
    /// when an administrator signs in to a user's account) and the sign-up fields, one form shown
    /// at a time, bound to the presenter; errors and the expired-account link in a line below.
    /// </summary>
    public class SignInStepView : ViewUserControl<ISignInStepPresenter>, ISignInStepView
    {
        private readonly bool isAdmin;
        private readonly FlowLayoutPanel signInPanel = new FlowLayoutPanel { Name = "pnlSignIn", Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
        private readonly FlowLayoutPanel signUpPanel = new FlowLayoutPanel { Name = "pnlSignUp", Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Visible = false };
        private readonly LinkLabel messageLabel = new LinkLabel { Name = "lblMessage", Dock = DockStyle.Bottom, ForeColor = Color.DarkRed, Height = 40 };
        private TextBox phoneBox;

        public SignInStepView(bool isAdmin)
        {
            this.isAdmin = isAdmin;
            Controls.Add(signInPanel);
            Controls.Add(signUpPanel);
            Controls.Add(messageLabel);
            messageLabel.LinkClicked += (s, e) => System.Diagnostics.Process.Start((string)e.Link.LinkData);
        }

        public bool DoShowInstruction
        {
            get { return true; }
        }

        public bool CanCreateTrialAccount { get; set; }

        protected override void OnPresenterConnected(ISignInStepPresenter presenter)
        {
            if (isAdmin)
            {
                AddTextBox(signInPanel, "AdminLogin", false);
            }
            var login = new ComboBox { Name = "cmbSignInLogin", Width = 250 };
            login.Items.AddRange(presenter.SignInLogins);
            login.DataBindings.Add("Text", presenter, "SignInLogin", false, DataSourceUpdateMode.OnPropertyChanged);
            login.TextChanged += (s, e) => Presenter.UserTouchedLogin();
            signInPanel.Controls.Add(login);
            AddTextBox(signInPanel, "SignInPassword", true).TextChanged += (s, e) => Presenter.UserTouchedPassword();
            AddCheckBox(signInPanel, "Sign in automatically", "AutoLogin");

            AddTextBox(signUpPanel, "SignUpFullName", false);
            AddTextBox(signUpPanel, "SignUpEmail", false);
            AddTextBox(signUpPanel, "SignUpPassword", true);
            AddTextBox(signUpPanel, "SignUpConfirmPassword", true);
            phoneBox = AddTextBox(signUpPanel, "SignUpPhone", false);
            AddTextBox(signUpPanel, "SignUpSecretQuestion", false);
            AddTextBox(signUpPanel, "SignUpSecretAnswer", false);
            AddCheckBox(signUpPanel, "Ultra safe", "SignUpIsUltraSafe");
        }

        private TextBox AddTextBox(Panel panel, string property, bool password)
        {
            var box = new TextBox { Name = "txt" + property, Width = 250, UseSystemPasswordChar = password };
            box.DataBindings.Add("Text", Presenter, property, false, DataSourceUpdateMode.OnPropertyChanged);
            panel.Controls.Add(box);
            return box;
        }

        private void AddCheckBox(Panel panel, string text, string property)
        {
            var box = new CheckBox { Text = text, Name = "chk" + property, AutoSize = true };
            box.DataBindings.Add("Checked", Presenter, property, false, DataSourceUpdateMode.OnPropertyChanged);
            panel.Controls.Add(box);
        }

        public void ShowError(string message)
        {
            messageLabel.Links.Clear();
            messageLabel.Text = message;
        }

        public void ShowExpired(Credentials credentials)
        {
            string link = Global.BuildLoader.Build.GetAccountExpiredLink(credentials);
            messageLabel.Text = link;
            messageLabel.Links.Clear();
            messageLabel.Links.Add(0, link.Length, link);
        }

        public void ShowSignInForm()
        {
            signUpPanel.Visible = false;
            signInPanel.Visible = true;
        }

        public void ShowSignUpForm()
        {
            signInPanel.Visible = false;
            signUpPanel.Visible = true;
        }

        public void HidePhoneNumber()
        {
            phoneBox.Visible = false;
        }
    }
}
