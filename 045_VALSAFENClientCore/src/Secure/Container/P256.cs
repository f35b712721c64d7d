using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;

namespace VALSAFEN.Client.Core.Secure.Container
{
    /// <summary>
    /// NIST P-256 keys as raw bytes: a private key is the 32-byte big-endian scalar, a public key
    /// the 65-byte uncompressed point (0x04 || X || Y). Malformed keys throw
    /// <see cref="CryptographicException"/>.
    /// </summary>
    public static class P256
    {
        public const int PrivateKeyLength = 32;
        public const int UncompressedPublicKeyLength = 65;
        public const int AeadKeyLength = 32;

        static readonly X9ECParameters Curve = ECNamedCurveTable.GetByName("P-256");
        static readonly ECDomainParameters Domain = new ECDomainParameters(Curve.Curve, Curve.G, Curve.N, Curve.H, Curve.GetSeed());

        public static P256KeyPair GenerateKeyPair()
        {
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(Domain, new SecureRandom()));
            AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();

            var priv = (ECPrivateKeyParameters)pair.Private;
            var pub = (ECPublicKeyParameters)pair.Public;
            return new P256KeyPair(BigIntegers.AsUnsignedByteArray(PrivateKeyLength, priv.D), pub.Q.GetEncoded(false));
        }

        public static byte[] DerivePublicKey(byte[] privateKey)
        {
            var priv = DecodePrivateKey(privateKey);
            return Domain.G.Multiply(priv.D).Normalize().GetEncoded(false);
        }

        public static ECPrivateKeyParameters DecodePrivateKey(byte[] privateKey)
        {
            if (privateKey == null) throw new ArgumentNullException(nameof(privateKey));
            if (privateKey.Length != PrivateKeyLength)
                throw new CryptographicException($"P-256 private key must be {PrivateKeyLength} bytes.");

            var d = new BigInteger(1, privateKey);
            if (d.SignValue <= 0 || d.CompareTo(Domain.N) >= 0)
                throw new CryptographicException("P-256 private key is out of range.");
            return new ECPrivateKeyParameters(d, Domain);
        }

        public static ECPublicKeyParameters DecodePublicKey(byte[] publicKey)
        {
            if (publicKey == null) throw new ArgumentNullException(nameof(publicKey));
            if (publicKey.Length != UncompressedPublicKeyLength || publicKey[0] != 0x04)
                throw new CryptographicException($"P-256 public key must be a {UncompressedPublicKeyLength}-byte uncompressed point.");

            try
            {
                var q = Domain.Curve.DecodePoint(publicKey);
                return new ECPublicKeyParameters(q, Domain);
            }
            catch (ArgumentException ex)
            {
                throw new CryptographicException("P-256 public key is not a point on the curve.", ex);
            }
        }
    }

    public sealed class P256KeyPair
    {
        public P256KeyPair(byte[] privateKey, byte[] publicKey)
        {
            PrivateKey = privateKey;
            PublicKey = publicKey;
        }

        public byte[] PrivateKey { get; }
        public byte[] PublicKey { get; }
    }
}
