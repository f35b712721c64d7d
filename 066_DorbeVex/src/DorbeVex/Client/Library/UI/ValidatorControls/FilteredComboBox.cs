using System;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	//This ComboBox is controlled with condition
	//Some chars will input, another won't
	//For example if you want to input only from 0 to 59, you should use RegexCondition
	//with pattern ([0-5]?[0-9])
	internal class FilteredComboBox : Controls.SilentComboBox, IFiltered
	{
		private const int WM_COMMAND = 0x111;
		private const int EN_UPDATE = 0x400;
		private BaseCondition _condition;
		private string _prevText = string.Empty;

		public override string Text
		{
			get{ return base.Text; }
			
			set
			{
				// Valid or null text is set as it stands; otherwise it is rebuilt one character at
				// a time, keeping only the characters whose prefix stays valid.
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
		//Condition for input chars - use RegexCondition for non-format validation (e.g. validation for range 0 - 59)
		public BaseCondition Condition
		{
			get { return _condition; }
			set
			{
				_condition = value;
				// Reassigning the text runs it through the new condition at once.
				this.Text = this.Text;
			}
		}

		public Control Control
		{
			get { return this; }
		}


		//Lost char event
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
			// Only the edit-update notification is filtered, and only when a condition is set;
			// every other message goes straight to the base control.
			if (_condition == null || 
				m.Msg != WM_COMMAND ||
				((int)m.WParam >> 16 != EN_UPDATE)) 
			{
				base.WndProc(ref m);
				return;
			}
			int start, length;
			string addedText;
			string newText = Text;
			// Compares against the last accepted text to find what this edit replaced and added.
			FilterCharProvider.FindInsert(_prevText, newText, out start, out length, out addedText);
			bool skipChars;
			string filteredText = FilterCharProvider.InsertText(_prevText, addedText, start, length, _condition, out skipChars);
			if (filteredText != newText)
			{
				Text = filteredText;
				// Puts the caret after what survived the filter: the edit start plus the replaced
				// length plus the net change in length.
				this.SelectionStart = (start + length + filteredText.Length - _prevText.Length);
				OnLossChar();
			}
			// Stores the filtered text as the baseline that the next edit is compared against.
			_prevText = filteredText;
			base.WndProc(ref m);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{			
			//Gets keypressed event
			//This one is just for KeyChar
			FilterCharProvider.HandledKeyPress(Text, this.SelectionStart, this.SelectionLength, e, _condition);
			if (e.Handled) OnLossChar();
			base.OnKeyPress(e);
			// Enter is raised after base handling, even when the key was marked handled.
			if (e.KeyChar == '\r') OnEnterPress(this, EventArgs.Empty);
		}
	}
}
