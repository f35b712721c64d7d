using System;
using System.Diagnostics;
using System.Windows.Forms;
using CalnoNo.Domain;

namespace CalnoNo.TordeTro
{
	/// <summary>
	/// The notice that a selection does not fit in the account's space (RightClick's Protect), which
	/// the first commit does not hold: it names the account's space and what protection would reach,
	/// with a link to the upgrade page (AppSettings.UrlUpgrade). It only informs; the caller has
	/// already refused the selection.
	/// </summary>
	public class MessageWithUpgrateLink : Form
	{
		private readonly Account _account;
		private readonly Label lblMessage = new Label();
		private readonly LinkLabel lnkUpgrade = new LinkLabel();
		private readonly Button btnOk = new Button();

		public MessageWithUpgrateLink(Account account)
		{
			_account = account;
			lblMessage.Dock = DockStyle.Fill;
			lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			lnkUpgrade.Dock = DockStyle.Bottom;
			lnkUpgrade.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			lnkUpgrade.LinkClicked += delegate { Process.Start(VALSAFENTools.AppSettings.UrlUpgrade); };
			btnOk.Text = "OK";
			btnOk.DialogResult = DialogResult.OK;
			btnOk.Dock = DockStyle.Bottom;
			Controls.Add(lblMessage);
			Controls.Add(lnkUpgrade);
			Controls.Add(btnOk);
			AcceptButton = btnOk;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = false;
			MinimizeBox = false;
		}

		/// <summary>
		/// Shows the account's space and the size protection would reach (both in bytes).
		/// </summary>
		public DialogResult ShowExceeded(IWin32Window owner, long accountSize, long protectSize)
		{
			Text = _account.Login;
			lblMessage.Text = string.Format("{0}\n{1} / {2}", Properties.Resources.MB_MessageWithUpgrateLink_Exceeded,
				FileInfoService.SizeOfFile(protectSize), FileInfoService.SizeOfFile(accountSize));
			lnkUpgrade.Text = VALSAFENTools.AppSettings.UrlUpgrade;
			return ShowDialog(owner);
		}
	}
}
