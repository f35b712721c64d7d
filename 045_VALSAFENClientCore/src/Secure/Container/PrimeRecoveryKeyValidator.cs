using System.Security.Cryptography;

namespace VALSAFEN.Client.Core.Secure.Container
{
    /// <summary>
    /// Pure validation primitive for a raw P-256 recovery private key. The storage service never receives this key;
    /// it is exercised entirely by the client: the candidate must have the private-key length, and the sealed escrow must
    /// unseal under it. On success the unsealed <see cref="PrimeEscrowEnvelope"/> is returned, otherwise <c>null</c>.
    /// </summary>
    public static class PrimeRecoveryKeyValidator
    {
        public static PrimeEscrowEnvelope? TryValidate(byte[] candidatePrivateKey, string sealedEscrowBase64)
        {
            // A key of the wrong length is rejected before any curve work; a key of the right
            // length that is still wrong fails later inside TryUnseal.
            if (candidatePrivateKey == null || candidatePrivateKey.Length != P256.PrivateKeyLength) return null;
            if (string.IsNullOrEmpty(sealedEscrowBase64)) return null;

            // The envelope is the opaque stored unit: sealed, unsealed and validated entirely here, client-side.
            if (PrimeEscrowEnvelope.TryUnseal(sealedEscrowBase64, candidatePrivateKey, out var envelope))
                return envelope;
            return null;
        }
    }
}
