/*
 * Exception for a file whose signature subject differs from the current assembly's subject.
 */
using VALSAFEN.SharedEverywhere.SignatureChecking;
namespace VALSAFEN.SharedEverywhere.Exceptions
{
	public class SignatureSubjectIsNotEquals : SignatureCheckerException
	{
		/// <summary>
		/// The message lists the current subject, then the file name, then the target subject,
		/// which is the reverse of the parameter order.
		/// </summary>
		public SignatureSubjectIsNotEquals(ISignatureCheckerResult targetSignature, ISignatureCheckerResult currentSignature, string fileName)
			: base("Signature checking failed. Current assembly subject is '{0}', but '{1}' has another subject ('{2}')".F(currentSignature.Subject, fileName, targetSignature.Subject))
		{
		}
	}
}
