using System.Collections.Specialized;
using DorbeVex.Common;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	// LengthMinCondition extends BaseCondition and verifies if the string have MinLength length
	// This Condition doesn't control input chars (IsValidChar always returns true)
	public class LengthMinCondition : BaseCondition
	{
		private int _minLength;

		public int MinLength
		{
			get { return _minLength; }
			set { _minLength = value; }
		}

		//Checking method of String
		public override bool IsValidString(string validationString)
		{
			if (validationString == null)
			{
				// Null is valid only when no minimum is set.
				if (_minLength == 0) return true;
				return false;
			}
			if (validationString.Length < _minLength) return false;
			return true;
		}

		//Checking method of Char
		public override bool IsValidChar(char validationChar)
		{
			return true;
		}

		//Get errors
		public override StringCollection GetErrors(string validationString)
		{
			if (CustomError != string.Empty) return base.GetErrors(validationString);
			StringCollection errors = new StringCollection();
			if (IsValidString(validationString)) return errors;
			// "{0}" is left for the field name, which callers substitute; the minimum fills the
			// second slot.
			errors.Add(string.Format(Resources.MB_Condition_LengthMinCondition, "{0}", _minLength));
			return errors;
		}
	}
}
