using System;

namespace DorbeVex.Client.Library.UI.ValidatorControls.ConcreteConditions
{
	// Input condition that blocks a fixed set of chars; the text itself is always accepted.
	public abstract class CharSetInputCondition : BaseCondition
	{
		private readonly char[] _invalidChars;

		protected CharSetInputCondition(char[] invalidChars)
		{
			_invalidChars = invalidChars;
		}

		public override bool IsValidString(string validationString)
		{
			return true;
		}

		public override bool IsValidChar(char validationChar)
		{
			return !char.IsControl(validationChar) && Array.IndexOf(_invalidChars, validationChar) < 0;
		}
	}

	// Search size field: digits only.
	public class DigitInputCondition : BaseCondition
	{
		public override bool IsValidString(string validationString)
		{
			return true;
		}

		public override bool IsValidChar(char validationChar)
		{
			return char.IsDigit(validationChar);
		}
	}

	// File name mask of the recovery search: the chars Windows forbids in names, wildcards allowed.
	public class FilenameInputCondition : CharSetInputCondition
	{
		public FilenameInputCondition() : base(new[] { '\\', '/', ':', '"', '<', '>', '|' }) { }
	}

	// Scheduled task names: the chars the Task Scheduler forbids.
	public class SchedulerNameInputCondition : CharSetInputCondition
	{
		public SchedulerNameInputCondition() : base(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) { }
	}

	// Whole text is not empty and not only blanks.
	public abstract class NotBlankValidateCondition : BaseCondition
	{
		public override bool IsValidString(string validationString)
		{
			return !string.IsNullOrEmpty(validationString) && validationString.Trim().Length > 0;
		}

		public override bool IsValidChar(char validationChar)
		{
			return true;
		}
	}

	public class FilenameValidateCondition : NotBlankValidateCondition
	{
	}

	public class SchedulerNameValidateCondition : NotBlankValidateCondition
	{
	}
}
