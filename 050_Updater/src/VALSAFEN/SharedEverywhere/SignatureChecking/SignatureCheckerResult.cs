/*
 * Wraps a signer certificate as an X509Certificate2 so its publisher name, validity dates, issuer
 * and subject can be read as strings through ISignatureCheckerResult.
 */
using System.Security.Cryptography.X509Certificates;

namespace VALSAFEN.SharedEverywhere.SignatureChecking
{
    public class SignatureCheckerResult : X509Certificate2, ISignatureCheckerResult
    {
        public SignatureCheckerResult(X509Certificate theSigner)
            : base(theSigner)
        {
        }

        #region ISignatureCheckerResult Members

        public string PublisherInformation
        {
            get { return SubjectName.Name; }
        }

        public string ValidFrom
        {
            get { return GetEffectiveDateString(); }
        }

        public string ValidTo
        {
            get { return GetExpirationDateString(); }
        }

        /// <summary>
        /// These explicit implementations forward to the inherited X509Certificate properties of
        /// the same name.
        /// </summary>
        string ISignatureCheckerResult.Issuer => Issuer;

        string ISignatureCheckerResult.Subject => Subject;

        #endregion
    }
}
