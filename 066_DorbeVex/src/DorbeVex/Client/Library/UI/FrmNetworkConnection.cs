using System;
using System.Net;
using System.Windows.Forms;
using VALSAFEN.Client.Core.Engines.Backup;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// Asks for a backup destination folder: a local folder, or a network share (\\server\share)
    /// with the user name and password to reach it (039's bare-metal page). On OK a share gives
    /// IsNetworkLocation and its NetworkConnection, a local folder gives SelectedPath.
    /// </summary>
    public class FrmNetworkConnection : VALSAFENForm
    {
        private readonly TextBox _pathTextBox = new TextBox { Left = 100, Top = 12, Width = 260 };
        private readonly TextBox _userTextBox = new TextBox { Left = 100, Top = 42, Width = 260 };
        private readonly TextBox _passwordTextBox = new TextBox { Left = 100, Top = 72, Width = 260, UseSystemPasswordChar = true };

        public FrmNetworkConnection(string path, string userName, string password)
        {
            Text = "Network location";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(380, 140);
            MinimizeBox = MaximizeBox = false;

            _pathTextBox.Text = path;
            _userTextBox.Text = userName;
            _passwordTextBox.Text = password;

            var ok = new Button { Text = "OK", Left = 204, Top = 104, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Left = 285, Top = 104, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Folder:", Left = 12, Top = 15, Width = 85 }, _pathTextBox,
                new Label { Text = "User name:", Left = 12, Top = 45, Width = 85 }, _userTextBox,
                new Label { Text = "Password:", Left = 12, Top = 75, Width = 85 }, _passwordTextBox,
                ok, cancel
            });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string SelectedPath => _pathTextBox.Text.Trim();

        public bool IsNetworkLocation => SelectedPath.StartsWith(@"\\", StringComparison.Ordinal);

        public NetworkConnection NetworkConnection => new NetworkConnection(SelectedPath, new NetworkCredential(_userTextBox.Text, _passwordTextBox.Text));
    }
}
