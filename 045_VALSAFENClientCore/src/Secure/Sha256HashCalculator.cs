/*
 * Computes a SHA-256 digest of a stream from its current position, reading 262144-byte chunks
 * until Read returns zero and feeding each chunk to an incremental hash.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace VALSAFEN.Client.Core.Secure
{
    public class Sha256HashCalculator : IHashCalculator
    {
        public byte[] ComputeHash(Stream stream)
        {
            using (var sha256 = NewHashAlgorithm())
            {
                int count;
                var buffer = new byte[256 * 1024];
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    sha256.TransformBlock(buffer, 0, count, null, 0);
                }
                // The empty final block completes the computation; Hash can be read only after it.
                sha256.TransformFinalBlock(buffer, 0, 0);
                return sha256.Hash;
            }
        }

        public HashAlgorithm NewHashAlgorithm()
        {
            try
            {
                return new SHA256CryptoServiceProvider();
            }
            catch (Exception)
            {
                return new SHA256Managed();
            }
        }
    }
}
