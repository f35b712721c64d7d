using System;
using System.Collections.Generic;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	// Raised by ValidatedControl when its text has been validated.
	public class ValidationEventArgs : EventArgs
	{
		private readonly bool _isValid;
		private readonly List<string> _errors;

		public ValidationEventArgs(bool isValid, List<string> errors)
		{
			_isValid = isValid;
			_errors = errors ?? new List<string>();
		}

		public bool IsValid
		{
			get { return _isValid; }
		}

		//First error, for a one-line label
		public string SimpleError
		{
			get { return _errors.Count > 0 ? _errors[0] : string.Empty; }
		}
	}
}
