using System.Drawing;
using System.Windows.Forms;

namespace VALSAFEN.Messaging
{
    /// <summary>
    /// Alert shown once on a start with the "silent" argument: the message text and an OK button.
    /// It is not in the first commit; written from Program's calls.
    /// </summary>
    public class AlertForm : Form
    {
        /// <summary>
        /// The login the messages are checked for (set before each check).
        /// </summary>
        public static string UserNameWhiteMail { get; private set; }

        public static void SetUserNameWhiteMail(string userName)
        {
            UserNameWhiteMail = userName;
        }

        public AlertForm(string text)
        {
            var label = new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            ok.Click += (s, e) => Close();
            Controls.Add(label);
            Controls.Add(ok);
            AcceptButton = ok;
            ClientSize = new Size(360, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Messaging";
        }
    }
}
