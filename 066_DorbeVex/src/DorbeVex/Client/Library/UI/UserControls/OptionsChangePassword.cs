using System;
using System.Windows.Forms;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Views.Core;
using DorbeVex.Common;

namespace DorbeVex.Client.Library.UI.UserControls
{
    /// <summary>
    /// User control for options to change the account password.
    /// </summary>
    public partial class OptionsChangePassword : ViewUserControl<IChangePasswordPresenter>, IChangePasswordView
    {
        /// <summary>
        /// Create new instance of control.
        /// </summary>
        public OptionsChangePassword()
        {
            InitializeComponent();
        }

        private void OnChangePasswordButtonClicked(object sender, EventArgs e)
        {
            Presenter.ChangePassword();
        }

        protected override void OnPresenterConnected(IChangePasswordPresenter presenter)
        {
            _bindingSource.DataSource = presenter;
            
            errorProvider = new ErrorProvider
            {
                ContainerControl = this, 
                DataSource = _bindingSource, 
                BlinkStyle = ErrorBlinkStyle.NeverBlink,
            };
        }

        protected override void OnPresenterDisconnected(IChangePasswordPresenter presenter)
        {
            _bindingSource.DataSource = null;
            errorProvider.DataSource = null;
        }

        public void NotifyWarning(string message)
        {
            ElriVia.Show(
                this,
                message,
                ApplicationSettings.ApplicationCaptionBranded,
                MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation);
        }

        public void NotifyInformation(string message)
        {
            ElriVia.Show(
                this,
                message,
                ApplicationSettings.ApplicationCaptionBranded,
                MessageBoxButtons.OK,
                MessageBoxIcon.Asterisk);
        }
    }
}
