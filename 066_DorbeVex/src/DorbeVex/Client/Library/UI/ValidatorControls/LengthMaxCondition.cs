using System.Collections.Specialized;
using DorbeVex.Common;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	//LengthMaxCondition extends BaseCondition and verifies, if the string have MaxLength length or less
	//MaxLength default value is 256
	//This Condition doesn't control input chars (IsValidChar always returns true)
	public class LengthMaxCondition : BaseCondition
	{
		private int _maxLength = 256;

		public int MaxLength
		{
			get { return _maxLength; }
			set { _maxLength = value; }
		}

		public override bool IsValidString(string validationString)
		{
			// Null counts as valid under the maximum length.
			if (validationString == null) return true;
			if (validationString.Length > _maxLength) return false;
			return true;
		}

		public override bool IsValidChar(char validationChar)
		{
			return true;
		}

		public override StringCollection GetErrors(string validationString)
		{
			if (CustomError != string.Empty) return base.GetErrors(validationString);
			StringCollection errors = new StringCollection();
			if (IsValidString(validationString)) return errors;
			// Keeps "{0}" as a placeholder so the field name can be put in later; the limit fills
			// the second slot.
			errors.Add(string.Format(Resources.MB_Condition_LengthMaxCondition, "{0}", _maxLength));
			return errors;
		}
	}
}
