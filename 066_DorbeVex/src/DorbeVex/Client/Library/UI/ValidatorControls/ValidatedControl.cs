using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System.Collections.Specialized;
using DorbeVex.Common;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	// Valiadated Control
	// It's purpose - to valiadate filter user input
	// Can control:
	//				1) input chars(without invalid chars) using InputCondition;
	//				2) output chars(with invalid chars) using ValidatingCondition;
	//				3) default content of control using DefaultText
	
	// Use ErrorProvider to show error
	// InputCondition - write default param to the Condition property of IFiltered
	// DefaultText - filling with content when Control is empty and lost focus;

	//This class does not set an existing value of a control on construct
	public class ValidatedControl : UserControl, IValidated
	{
		private readonly ErrorProvider _fcErrorProvider;
		private string _defaultText;
		private IFiltered _iFiltered;
		private BaseCondition _inputCondition;
		private BaseCondition _validatingCondition;
		private string _validatingName;
		//Or error text
		private string errorMessage;

		//This is in the event some values where loaded that made it so the control was invalid
		//Hence a border would be drawn
		private bool _wasEverFocused = false;

		//Controls Valid/Invalind appereance
		private readonly Color fcDefaultForeColor = SystemColors.ControlText,
		                       fcDefaultBackColor = Color.White,
		                       fcDefaultBorderColor = Color.FromArgb(255, 208, 222, 222),
		                       fcForeColorWhenInvalid = Color.FromArgb(255, 206, 9, 9),
		                       fcBackColorWhenInvalid = Color.FromArgb(255, 251, 227, 228);

		public ValidatedControl()
		{
			ShowErrorProvider = false;
			_fcErrorProvider = new ErrorProvider();
			_fcErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
			_fcErrorProvider.ContainerControl = this;

			// The border is drawn by this control around the hosted filtered control.
			Paint += ValidatedControl_Paint;
			Resize += ValidatedControl_Resize;

			// Only want to draw the border when any of the following have occured
			//			1) The User has left the control
			//			2) The Control was loaded invalid
			Leave += ((sender, e) =>
			          	{
			          		// Even if there are no staus change, we need this evaluation to see, if the control is 
			          		// valid. If it is not, we draw a red border.
			          		_wasEverFocused = true;
			          		// Marks the control as visited, so an invalid value now gets a red
			          		// border.
			          		RedrawControl();
			          	});
		}

		public bool ShowErrorProvider { get; set; }

		//Small post-verificating of filtering
		public BaseCondition InputCondition
		{
			get { return _inputCondition; }
			set
			{
				_inputCondition = value;
				if (_iFiltered != null)
				{
					// Passes the condition on to the hosted control so its typing filter matches.
					_iFiltered.Condition = _inputCondition;
				}
			}
		}

		public BaseCondition ValidatingCondition
		{
			get { return _validatingCondition; }
			set { _validatingCondition = value; }
		}

		[Localizable(true)]
		public string ValidatingName
		{
			get { return _validatingName; }
			set { _validatingName = value; }
		}

		public new bool Enabled
		{
			get { return base.Enabled; }
			set
			{
				base.Enabled = value;
				if (value) ApplyDefaultAppereance();
				else ApplyDisabledAppereance();
			}
		}

		public string DefaultText
		{
			get { return _defaultText; }
			set
			{
				_defaultText = value;

				SignOnDefaultTextApplying();
			}
		}

		#region IValidatedControl Members

		public void ShowError()
		{
			if (ShowErrorProvider) ShowErrorWithProvider();
		}

		public void HideError()
		{
			SetBorderToDefault();
			ApplyDefaultAppereance();
			errorMessage = string.Empty;
			if (ShowErrorProvider) _fcErrorProvider.SetError(this, string.Empty);
		}

		#endregion

		[Browsable(false)]
		public bool IsValid
		{
			get
			{
				// Disabled or hidden controls always count as valid.
				if (!Enabled || !Visible) return true;
				if (_validatingCondition != null && !_validatingCondition.IsValidAll(_iFiltered.Control.Text)) return false;
				if (_inputCondition != null && !_inputCondition.IsValidAll(_iFiltered.Control.Text)) return false;
				// Placeholder text still shown means the user entered nothing, so the field is
				// invalid.
				if (!string.IsNullOrEmpty(_defaultText) && _iFiltered.Control.Text == _defaultText)
				{
					errorMessage = Resources.MB_Condition_ValidValueCondition;
					return false;
				}
				return true;
			}
		}

		public string GetError()
		{
			if (IsValid) return string.Empty;
			StringBuilder sb = new StringBuilder();
			AddError(sb, InputCondition);
			AddError(sb, ValidatingCondition);
			// errorMessage is only set by IsValid, which runs first in this method.
			AddError(sb, errorMessage);
			return sb.ToString();
		}

		//When user resizing a control, iFiltered.Control changes its size
		private void ValidatedControl_Resize(object sender, EventArgs e)
		{
			if (_iFiltered == null || _iFiltered.Control == null) return;
			// the  FilteredComboBox is not like the other controls
			// this fix it to look the way its supposed to.
			if (_iFiltered.Control is FilteredComboBox)
			{
				// A combo box fills the whole control, one pixel wider; other controls are inset
				// one pixel inside the border.
				_iFiltered.Control.Size = new Size(Width + 1, Height);
				_iFiltered.Control.Location = new Point(0, 0);
			}
			else
			{
				_iFiltered.Control.Size = new Size(Width - 3, Height - 2);
				_iFiltered.Control.Location = new Point(1, 1);
			}
		}

		//Borders drawer method
		#region Paint

		protected void ValidatedControl_Paint(object sender, PaintEventArgs e)
		{
			ControlPaint.DrawBorder(
				e.Graphics,
				ClientRectangle,
				GetBorderColor(),
				ButtonBorderStyle.Solid
				);
		}

		private Color GetBorderColor()
		{
			// The red border is shown only after the user has left the control, so a form that
			// loads with invalid values does not start out red.
			if (IsValid || !_wasEverFocused) return fcDefaultBorderColor;
			return fcForeColorWhenInvalid;
		}

		#endregion

		//Show Error procedures
		#region ShowError Procedures

		private void ShowErrorWithProvider()
		{
			_fcErrorProvider.SetError(this, (IsValid) ? string.Empty : GetError());
		}

		private void AddError(StringBuilder sb, BaseCondition condition)
		{
			if (condition == null || condition.IsValidAll(_iFiltered.Control.Text)) return;
			StringCollection errors = condition.GetErrors(_iFiltered.Control.Text);
			foreach (string str in errors)
			{
				sb.Append("\r\n");
				// "{0}" in a message becomes the field's ValidatingName.
				sb.Append(str.Replace("{0}", _validatingName));
			}
		}

		private void AddError(StringBuilder sb, string message)
		{
			if (string.IsNullOrEmpty(message)) return;
			sb.Append("\r\n");
			sb.Append(message.Replace("{0}", _validatingName));
		}

		#region Border Methods

		private void SetBorderToDefault()
		{
			// Clearing the visited flag drops the red border until the next Leave.
			_wasEverFocused = false;
			RedrawControl();
		}

		#endregion

		#endregion

		#region ValidatingControl Methods

		protected void SetValidatingControl(IFiltered iFiltered)
		{
			//Delete previous control and validating condition
			if (_iFiltered != null && _iFiltered.Control != null)
			{
				Controls.Remove(_iFiltered.Control);
				_iFiltered.Control.Validating -= _iFiltered_Validating;
				_iFiltered.Control.Enter -= Control_Enter;
				_iFiltered.Control.Leave -= Control_Leave;
			}

			_iFiltered = iFiltered;
			// The new control gets the current input condition before it is added.
			_iFiltered.Condition = _inputCondition;
			if (_iFiltered != null)
			{
				Controls.Add(_iFiltered.Control);
				_iFiltered.Control.Validating += _iFiltered_Validating;
			}
			if (_iFiltered != null && _iFiltered.Control != null)
			{
				ApplyDefaultAppereance();
			}

			SignOnDefaultTextApplying();
		}

		//Add listeners of focus
		private void SignOnDefaultTextApplying()
		{
			if (_iFiltered != null && _iFiltered.Control != null && !string.IsNullOrEmpty(DefaultText))
			{
				// Removing the handlers before adding them avoids duplicates when this runs more
				// than once.
				_iFiltered.Control.Enter -= Control_Enter;
				_iFiltered.Control.Leave -= Control_Leave;
				_iFiltered.Control.Enter += Control_Enter;
				_iFiltered.Control.Leave += Control_Leave;
				ApplyDefaultText();
			}
		}

		private void Control_Leave(object sender, EventArgs e)
		{
			ApplyDefaultText();
		}

		protected void ApplyDefaultText()
		{
			// The placeholder is only applied to an empty control that has a DefaultText.
			if (!string.IsNullOrEmpty(_iFiltered.Control.Text) || string.IsNullOrEmpty(DefaultText)) return;
			_iFiltered.Control.Font = new Font(_iFiltered.Control.Font, FontStyle.Italic);
			_iFiltered.Control.ForeColor = Color.Gray;
			_iFiltered.Control.Text = DefaultText;
		}

		private void Control_Enter(object sender, EventArgs e)
		{
			ApplyNormalFont();
		}

		private void ApplyNormalFont()
		{
			// Clears the placeholder on entry so the user starts from an empty field.
			if (_iFiltered.Control.Text == DefaultText) _iFiltered.Control.Text = string.Empty;
			_iFiltered.Control.Font = new Font(_iFiltered.Control.Font, FontStyle.Regular);
			_iFiltered.Control.ForeColor = fcDefaultForeColor;
		}

		#endregion

		#region ValidationComplete

		//To form
		public event EventHandler<ValidationEventArgs> ValidationComplete;

		private void _iFiltered_Validating(object sender, CancelEventArgs e)
		{
			// Validating repaints the border, updates the colours, shows the error and then
			// notifies the form, in that order.
			RedrawControl();
			ApplyAppereance();
			ShowError();
			OnValidationComplete();
		}

		//Raise the event
		private void OnValidationComplete()
		{
			if (ValidationComplete != null) ValidationComplete(this, new ValidationEventArgs(IsValid, GetErrors()));
		}

		private List<string> GetErrors()
		{
			List<string> errors = new List<string>();
			if (!IsValid)
			{
				AddErrors(errors, InputCondition);
				AddErrors(errors, ValidatingCondition);
			}
			return errors;
		}

		private void AddErrors(ICollection<string> list, BaseCondition condition)
		{
			if (condition == null || condition.IsValidAll(_iFiltered.Control.Text)) return;
			StringCollection errors = condition.GetErrors(_iFiltered.Control.Text);
			foreach (string str in errors)
			{
				list.Add(str.Replace("{0}", _validatingName));
			}
		}

		#endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			if (_iFiltered == null) return;
			if (_iFiltered.Control == null) return;

			BackColor = _iFiltered.Control.BackColor;
		}

		private void RedrawControl()
		{
			Invalidate();
			// Update paints at once instead of waiting for the next paint message.
			Update();
		}

		#region Control Filtering Procedures

		//refresh appereance of Control when text is loaded
		//idealy ApplyAppereance() should be called just once when loading
		protected void ApplyAppereance()
		{
			if (IsValid)
			{
				ApplyDefaultAppereance();
				return;
			}
			_iFiltered.Control.BackColor = fcBackColorWhenInvalid;
			_iFiltered.Control.ForeColor = fcForeColorWhenInvalid;
			BackColor = fcBackColorWhenInvalid;
			if (_iFiltered == null) return;
			//This is to combo box can be resized same as validatedcontrol
			if (_iFiltered.Control is FilteredComboBox)
			{
				// While invalid, the combo box is shrunk inside the one-pixel border so the red
				// tint shows around it.
				_iFiltered.Control.Location = new Point(1, 1);
				_iFiltered.Control.Size = new Size(Width - 2, Height - 2);
			}
		}

		protected void ApplyDefaultAppereance()
		{
			_iFiltered.Control.BackColor = fcDefaultBackColor;
			_iFiltered.Control.ForeColor = fcDefaultForeColor;
			BackColor = fcDefaultBackColor;
			if (_iFiltered == null) return;
			//This is to combo box can be resized same as validatedcontrol
			if (_iFiltered.Control is FilteredComboBox)
			{
				_iFiltered.Control.Location = new Point(0, 0);
				_iFiltered.Control.Size = new Size(Width + 1, Height);
			}
		}

		protected void ApplyDisabledAppereance()
		{
			_iFiltered.Control.BackColor = Color.WhiteSmoke;
			_iFiltered.Control.ForeColor = fcDefaultForeColor;
			BackColor = Color.WhiteSmoke;
		}

		#endregion

		protected override void OnParentChanged(System.EventArgs e)
		{
			base.OnParentChanged(e);
			// The error provider is attached to the new parent's container, so the icon is drawn
			// there.
			_fcErrorProvider.ContainerControl = Parent as ContainerControl;
		}
	}
}
