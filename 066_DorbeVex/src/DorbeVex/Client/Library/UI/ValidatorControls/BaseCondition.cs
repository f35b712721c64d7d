using System.Collections.Specialized;
using System.ComponentModel;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	// BaseCondition is the rule a validated control checks:
	// IsValidChar filters typed chars, IsValidString checks the whole text.
	// CustomError, when set, replaces the messages a condition builds itself.
	public abstract class BaseCondition : Component
	{
		private string _customError = string.Empty;

		[Localizable(true)]
		public string CustomError
		{
			get { return _customError; }
			set { _customError = value ?? string.Empty; }
		}

		public abstract bool IsValidString(string validationString);

		public abstract bool IsValidChar(char validationChar);

		//Valid string made of valid chars only
		public bool IsValidAll(string validationString)
		{
			if (!IsValidString(validationString)) return false;
			if (validationString == null) return true;
			foreach (char c in validationString)
			{
				if (!IsValidChar(c)) return false;
			}
			return true;
		}

		public virtual StringCollection GetErrors(string validationString)
		{
			StringCollection errors = new StringCollection();
			if (!IsValidAll(validationString)) errors.Add(CustomError);
			return errors;
		}
	}
}
