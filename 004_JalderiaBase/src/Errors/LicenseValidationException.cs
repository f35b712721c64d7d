/*
 * Carries a LicenseValidationResult alongside the error id and localized message of a
 * JalderiaException. The result is stored under its own key when serialized and its text is
 * appended to the exception's string form.
 */
using System;
using System.Text;
using System.Linq;
using System.Runtime.Serialization;
using Jalderia.Base.Licensing;


namespace Jalderia.Base.Errors
{
	/// <summary>
	/// License validation exception.
	/// </summary>
	[Serializable]
	public class LicenseValidationException : JalderiaException
	{
		private readonly LicenseValidationResult licenseValidationResults;
		public LicenseValidationException(LicenseValidationResult validationResults, JalderiaErrorId errorId, params object[] parameters) :
			base(errorId, parameters)
		{
			this.licenseValidationResults = validationResults;
		}

		/// <summary>
		/// The result is read in its own try block, so a stream without that key still
		/// deserializes, with the result left null.
		/// </summary>
		protected LicenseValidationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			try
			{
				this.licenseValidationResults = (LicenseValidationResult)info.GetValue("licenseValidationResults", typeof(LicenseValidationResult));
			}
			catch
			{
			}
		}

		public LicenseValidationResult ValidationResults
		{
			get { return licenseValidationResults; }
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Written under the same key the deserializing constructor reads back.
			info.AddValue("licenseValidationResults", licenseValidationResults);
		}

		public override string ToString()
		{
			var errorDesc = new StringBuilder();
			// The base exception text comes first, then a blank line, then a heading and the
			// result listing.
			errorDesc.Append(base.ToString());
			errorDesc.AppendLine();
			errorDesc.AppendLine();
			errorDesc.AppendLine("License validation results:");
			errorDesc.Append(licenseValidationResults.ToString());
			return errorDesc.ToString();
		}

	}
}
