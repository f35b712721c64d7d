/*
 * Shared settings for update steps that launch a program: command-line parameters, a
 * signature-check flag, and an optional custom signature description. That description's five
 * string fields implement ISignatureCheckerResult.
 */
using System.Xml.Serialization;

using VALSAFEN.SharedEverywhere.SignatureChecking;

namespace Updater.UpdateLogics
{
	/// <summary>
	/// This class does not override ResolveEnvironmentVariables, so each concrete subclass has to
	/// supply it.
	/// </summary>
	public abstract class UpdateLogicRunBase : UpdateLogicBase
	{
		public string CommandLineParameters
		{
			get;
			set;
		}

		public bool CheckSignature
		{
			get;
			set;
		}

		public class CustomSignatureDescription : ISignatureCheckerResult
		{
			public string PublisherInformation
			{
				get;
				set;
			}

			public string ValidFrom
			{
				get;
				set;
			}

			public string ValidTo
			{
				get;
				set;
			}

			public string Issuer
			{
				get;
				set;
			}

			public string Subject
			{
				get;
				set;
			}
		}

		public CustomSignatureDescription CustomSignature
		{
			get;
			set;
		}

	}
}
