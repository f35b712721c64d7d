using System.Drawing;
using System.Windows.Forms;

namespace VALSAFEN.Shared.Forms
{
	/// <summary>
	/// Asks whether a recovered file replaces the one already on disk. The answer is the dialog
	/// result: OK replaces this file, Retry replaces it and all later ones, Cancel skips this file,
	/// Ignore skips it and all later ones.
	/// </summary>
	public class ReplaseMessageBox : Form
	{
		public ReplaseMessageBox(string fileName)
		{
			Text = "Replace file";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ClientSize = new Size(440, 120);

			Label message = new Label();
			message.Text = string.Format("The file '{0}' already exists. Do you want to replace it?", fileName);
			message.SetBounds(12, 12, 416, 52);
			Controls.Add(message);

			AddButton("Replace", DialogResult.OK, 12);
			AddButton("Replace all", DialogResult.Retry, 116);
			AddButton("Skip", DialogResult.Cancel, 220);
			AddButton("Skip all", DialogResult.Ignore, 324);
		}

		void AddButton(string text, DialogResult result, int left)
		{
			Button button = new Button();
			button.Text = text;
			button.DialogResult = result;
			button.SetBounds(left, 80, 100, 28);
			Controls.Add(button);
			if (result == DialogResult.Cancel) CancelButton = button;
		}
	}
}
