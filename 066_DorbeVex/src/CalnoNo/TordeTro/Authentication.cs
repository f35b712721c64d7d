using System;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace CalnoNo.TordeTro
{
	/// <summary>
	/// The user picker of the Explorer menu's Protect (RightClick), which the first commit does not
	/// hold: when several accounts are signed in on this computer, the user chooses whose protect
	/// lists get the clicked files. OK is taken only with a user chosen.
	/// </summary>
	public class Authentication : Form
	{
		private readonly ListBox lstUsers = new ListBox();
		private readonly Button btnOk = new Button();
		private readonly Button btnCancel = new Button();

		public Authentication()
		{
			Text = "User Authentication";
			lstUsers.Dock = DockStyle.Fill;
			lstUsers.SelectedIndexChanged += delegate { btnOk.Enabled = lstUsers.SelectedIndex >= 0; };
			btnOk.Text = "OK";
			btnOk.DialogResult = DialogResult.OK;
			btnOk.Dock = DockStyle.Bottom;
			btnOk.Enabled = false;
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Dock = DockStyle.Bottom;
			Controls.Add(lstUsers);
			Controls.Add(btnOk);
			Controls.Add(btnCancel);
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = false;
			MinimizeBox = false;
		}

		public StringCollection Users
		{
			set
			{
				lstUsers.Items.Clear();
				foreach (string user in value)
					lstUsers.Items.Add(user);
			}
		}

		public string SelectedUser
		{
			get { return (string)lstUsers.SelectedItem; }
		}
	}
}
