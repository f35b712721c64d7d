using System;
using System.Windows.Forms;

namespace CalnoNo
{
	/// <summary>
	/// The notice that an account has expired (Account.ShowExpired), which the first commit does
	/// not hold: it names the account and the date it expired.
	/// </summary>
	public class frmAccountExpired : Form
	{
		private readonly Label lblMessage = new Label();
		private readonly Button btnOk = new Button();

		public frmAccountExpired()
		{
			lblMessage.Dock = DockStyle.Fill;
			lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			btnOk.Text = "OK";
			btnOk.DialogResult = DialogResult.OK;
			btnOk.Dock = DockStyle.Bottom;
			Controls.Add(lblMessage);
			Controls.Add(btnOk);
			AcceptButton = btnOk;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = false;
			MinimizeBox = false;
		}

		public DialogResult ShowDialog(Account account)
		{
			Text = account.Login;
			lblMessage.Text = string.Format("{0}: {1:d}", account.Login, account.DateExpiration);
			return ShowDialog();
		}
	}
}
