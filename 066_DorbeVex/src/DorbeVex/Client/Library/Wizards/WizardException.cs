using System;
using System.Runtime.Serialization;

using VALSAFEN.SharedEverywhere.Exceptions;
using VALSAFEN.Client.Core.Exceptions;

namespace DorbeVex.Client.Library.Wizards
{
	/// <summary>
	/// Serializable, so the protected constructor below can rebuild it from serialized data.
	/// </summary>
	[Serializable]
	public class WizardException : VALSAFENException
	{
		#region Class Constructor

		public WizardException()
			: base()
		{
		}


		public WizardException(String message)
			: base(message)
		{
		}


		/// <summary>
		/// Serialization constructor that passes the data on to the base exception.
		/// </summary>
		protected WizardException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		#endregion
	}
}
