using System;
using System.Windows.Forms;
using System.Threading;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	//This class is copy of FilteredComboBox - you should see it
	internal class FilteredTextBox : Controls.SilentTextBox, IFiltered
	{
		private const int WM_PASTE = 0x302;
		private BaseCondition _condition;
		private string _data = string.Empty;

		//Condition for input chars - use RegexCondition for non-format validation (e.g. validation for range 0 - 59)
		//If not in valid range, this char won't input
		public override string Text		
		{
			get
			{
				return base.Text;
			}
			set
			{
				if (_condition == null || value == null || _condition.IsValidString(value))
				{
					base.Text = value;
					return;
				}
				string result = string.Empty;
				foreach (char c in value)
				{
					if (_condition.IsValidString(result + c)) result += c;
				}
				base.Text = result;
			}
		}

		public BaseCondition Condition
		{
			get { return _condition; }
			set
			{
				_condition = value;
				this.Text = this.Text;
			}
		}

		public Control Control
		{
			get { return this; }
		}

		public event EventHandler LossChar;
		public event EventHandler EnterPress;

		protected void OnLossChar()
		{
			if (LossChar != null) LossChar(this, EventArgs.Empty);
		}

		protected void OnEnterPress(object sender, EventArgs args)
		{
			if (EnterPress != null) EnterPress(sender, args);
		}

		protected override void WndProc(ref Message m)
		{
			//Intercept paste
			if (_condition == null || m.Msg != WM_PASTE)
			{
				base.WndProc(ref m);
				return;
			}
			// Clipboard access needs an STA thread, so it is read on its own STA thread; Join
			// blocks until the text has been read.
			Thread clipThread = new Thread(new ThreadStart(GetData));
			clipThread.SetApartmentState(ApartmentState.STA);
			clipThread.Start();
			clipThread.Join();
			
			//Check char validation
			if (string.IsNullOrEmpty(_data)) return;
			bool skipChars;
			// Replaces the selection with only the clipboard characters the condition accepts.
			Text = FilterCharProvider.InsertText(Text, _data, this.SelectionStart, 
				this.SelectionLength, _condition, out skipChars);
			if (skipChars) OnLossChar();
		}

		private void GetData()
		{
			_data = Clipboard.GetText();
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{			
			//Gets keypressed event
			//This one is just for KeyChar
			FilterCharProvider.HandledKeyPress(Text, this.SelectionStart, 
				this.SelectionLength, e, _condition);
			if (e.Handled) OnLossChar();
			base.OnKeyPress(e);
			if (e.KeyChar == '\r') OnEnterPress(this, EventArgs.Empty);
		}
	}
}
