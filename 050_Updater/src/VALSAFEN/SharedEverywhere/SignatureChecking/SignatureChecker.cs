/*
 * Reads the Authenticode signer certificate of a file and, on request, verifies it. Verification
 * builds an X509 chain with revocation checking and requires the signer's subject to equal that of
 * a reference signature. The reference is either the one supplied or the signature obtained by
 * running Check, without verification, on the calling assembly's file. Each failure raises its own
 * exception type: a missing file, a missing signature, a chain failure, a subject mismatch, or a
 * failure to read the reference.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using VALSAFEN.SharedEverywhere.Exceptions;

namespace VALSAFEN.SharedEverywhere.SignatureChecking
{
    public static class SignatureChecker
    {
        public static ISignatureCheckerResult Check(string fileName, bool checkRevocationOnline, bool checkForSignatureEquals, ISignatureCheckerResult customSignature = null)
        {
            if (!File.Exists(fileName))
            {
                    throw new SignatureCheckerFileNotFoundException(fileName);
            }

            SignatureCheckerResult theSigner;
            try
            {
                // CreateFromSignedFile throws when the file carries no signature; that error is
                // wrapped as SignatureNotFoundException.
                theSigner = new SignatureCheckerResult(X509Certificate.CreateFromSignedFile(fileName));
            }
            catch (Exception ex)
            {
                throw new SignatureNotFoundException(fileName, ex);
            }

            if (checkForSignatureEquals)
            {
                CheckForSignatureEquals(fileName, checkRevocationOnline, theSigner, customSignature);
            }
            return theSigner;
        }

        static void CheckForSignatureEquals(String fileName, bool checkRevocationOnline, SignatureCheckerResult signatureForCheck, ISignatureCheckerResult customSignature = null)
        {
            //Setup the verification chain
            X509Chain oChain = new X509Chain();
            // Revocation is checked for every certificate in the chain except the root.
            oChain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;
            // Offline mode relies only on revocation data already cached on the machine.
            oChain.ChainPolicy.RevocationMode = checkRevocationOnline ? X509RevocationMode.Online : X509RevocationMode.Offline;
            // Online revocation lookups are given at most one minute.
            oChain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
            oChain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
            //Verify the chain using the certificate
            if (!oChain.Build(signatureForCheck))
            {
                // Build returns false for any chain error, not only a revoked certificate, and
                // each such error leads here.
                throw new SignatureRevocationFailedException(fileName, signatureForCheck);
            }

            var currentAssemblySignature = customSignature ?? GetCurrentAssemblySignature();
            // Subjects are compared as exact, case-sensitive strings.
            if (currentAssemblySignature.Subject != signatureForCheck.Subject)
            {
                throw new SignatureSubjectIsNotEqualsException(signatureForCheck, currentAssemblySignature, fileName);
            }
        }

        static ISignatureCheckerResult GetCurrentAssemblySignature()
        {
            try
            {
                // Passing false twice makes Check only read the certificate, with no chain or
                // subject check, so this lookup does not recurse.
                return SignatureChecker.Check(Assembly.GetCallingAssembly().Location, false, false);
            }
            catch (Exception e)
            {
                throw new CurrentAssemblySignatureCheckingFailedException(e);
            }
        }
    }
}
