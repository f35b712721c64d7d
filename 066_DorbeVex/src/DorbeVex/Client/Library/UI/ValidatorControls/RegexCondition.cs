using System.Collections.Specialized;
using System.Text.RegularExpressions;
using DorbeVex.Common;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	//RegexCondition extends BaseCondition
	//RegexPattern - property of Regular Expressions Pattern.
	//For example ([A-Za-z0-9])* will allow to use only alphanumeric string.
	public class RegexCondition : BaseCondition
	{
		//Pattern for checking
		private string _regexPattern;
	
		public string RegexPattern
		{
			get	{ return _regexPattern; }
			set { _regexPattern = value; }
		}

		public override bool IsValidString(string validationString)
		{
			// The match is not anchored unless the pattern anchors itself, so any matching
			// substring makes the whole string valid.
			return Regex.IsMatch(validationString,_regexPattern);
		}

		public override bool IsValidChar(char validationChar)
		{
			// This condition never blocks single characters; only whole strings are checked.
			return true;
		}

		public override StringCollection GetErrors(string validationString)
		{
			// A custom error replaces the generated message.
			if (CustomError != string.Empty) return base.GetErrors(validationString);
			StringCollection errors = new StringCollection();
			if (IsValidString(validationString)) return errors;
			errors.Add(Resources.MB_Condition_RegexCondition);
			return errors;
		}
	}
}
