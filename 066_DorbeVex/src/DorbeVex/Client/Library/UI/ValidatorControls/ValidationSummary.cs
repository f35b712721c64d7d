using System.ComponentModel;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	// ValidationSummary checks every IValidated control placed on its ContainerControl.
	public class ValidationSummary : Component
	{
		private Control _containerControl;

		public Control ContainerControl
		{
			get { return _containerControl; }
			set { _containerControl = value; }
		}

		//All validated controls valid; the invalid ones show their error
		public bool IsValid()
		{
			if (_containerControl == null) return true;
			return IsValid(_containerControl);
		}

		private static bool IsValid(Control parent)
		{
			bool valid = true;
			foreach (Control control in parent.Controls)
			{
				IValidated validated = control as IValidated;
				if (validated != null)
				{
					if (validated.IsValid) validated.HideError();
					else
					{
						validated.ShowError();
						valid = false;
					}
					continue;
				}
				if (!IsValid(control)) valid = false;
			}
			return valid;
		}
	}
}
