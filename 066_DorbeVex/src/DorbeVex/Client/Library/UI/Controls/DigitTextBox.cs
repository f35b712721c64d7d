/*
 * Keeps a text box limited to digits by filtering assigned text, clipboard pastes and typed keys.
 * A paste goes through the Text setter, so it replaces the whole text with its digits only, and
 * Value parses what remains as a long.
 */
using System.Text;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.Controls
{
	/// <summary>
	/// This acts like a textbox, but ignores anything a user tries to
	/// type that is not a digit.
	/// </summary>
    public class DigitTextBox : TextBox
    {
        public DigitTextBox()
		{
		}

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                if (value == base.Text)
                {
                    return;
                }
                if (string.IsNullOrEmpty(value))
                {
                    base.Text = value;
                    return;
                }

                // Non-digit characters are dropped, so "a1-2" becomes "12".
                StringBuilder sb = new StringBuilder();
                foreach (char chr in value)
                {
                    if (char.IsDigit(chr) == true)
                    {
                        sb.Append(chr);
                    }
                }

                base.Text = sb.ToString();
            }
        }

		public long Value
		{
			get
			{
                if (string.IsNullOrEmpty(this.Text))
				{
					return 0L;
				}
				long ret;
				// If parsing fails, for example when the digits exceed the long range, ret is left
				// at 0.
				long.TryParse(this.Text, out ret);
				return ret;
			}
		}

		protected override void WndProc(ref Message m)
		{
			const int WM_PASTE = 0x0302;
			if(WM_PASTE != m.Msg)
			{
				base.WndProc(ref m);
				return;
			}

			string paste = string.Empty;
			// Any clipboard failure leaves paste empty, which clears the text.
			try
			{
				paste = Clipboard.GetText( );
			}
			catch
			{
			}

			this.Text = paste;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Control characters such as Backspace still pass through.
			if((false == char.IsDigit(e.KeyChar)) && (false == char.IsControl(e.KeyChar)))
			{ 
                e.Handled = true; 
			}

            // Typed digits stop at 18 characters, which stays inside the 19-digit long range.
            if(char.IsDigit(e.KeyChar) && (this.Text.Length >= 18))
            {
                e.Handled = true;
            }

			base.OnKeyPress (e);
		}
    }
}
