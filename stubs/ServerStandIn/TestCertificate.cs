// Stand-in for the backup server's TLS certificate: a self-signed test certificate for 127.0.0.1,
// made once per user. Mono's HttpListener takes the certificate of an HTTPS port from
// ~/.config/.mono/httplistener/{port}.cer and {port}.pvk; the certificate is also trusted for the
// current user (~/.config/.mono/new-certs/Trust) so the client on this machine accepts it.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace VALSAFEN.Stubs.ServerStandIn
{
    public static class TestCertificate
    {
        private const string Subject = "127.0.0.1";

        /// <summary>
        /// Made once per user and kept beside Mono's listener certificates; each port gets a copy.
        /// </summary>
        public static void InstallFor(int port)
        {
            string config = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string folder = Path.Combine(config, ".mono", "httplistener");
            Directory.CreateDirectory(folder);
            string cer = Path.Combine(folder, "standin.cer");
            string pvk = Path.Combine(folder, "standin.pvk");
            lock (typeof(TestCertificate))
            {
                if (!File.Exists(cer) || !File.Exists(pvk))
                    Make(cer, pvk);
                File.Copy(cer, Path.Combine(folder, port + ".cer"), true);
                File.Copy(pvk, Path.Combine(folder, port + ".pvk"), true);

                // Mono's TLS trusts the PEM roots of new-certs/Trust, each named by its subject hash.
                string trust = Path.Combine(config, ".mono", "new-certs", "Trust");
                Directory.CreateDirectory(trust);
                byte[] der = File.ReadAllBytes(cer);
                File.WriteAllText(Path.Combine(trust, SubjectHash() + ".0"),
                    "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(der, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");
            }
        }

        public static void RemoveFor(int port)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener");
            File.Delete(Path.Combine(folder, port + ".cer"));
            File.Delete(Path.Combine(folder, port + ".pvk"));
        }

        private static void Make(string cer, string pvk)
        {
            var random = new SecureRandom();
            var keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair pair;
            // The key blob pads a shorter parameter with a leading zero byte, which Mono keeps in the key it hands
            // its TLS library, and that refuses it: a key is drawn until every parameter fills its field.
            do
                pair = keys.GenerateKeyPair();
            while (!FillsItsFields((RsaPrivateCrtKeyParameters)pair.Private));

            var name = new X509Name("CN=" + Subject);
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ProbablePrime(120, random));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(10));
            generator.SetPublicKey(pair.Public);
            generator.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new[]
            {
                new GeneralName(GeneralName.IPAddress, Subject),
                // Mono's name check reads the address as a DNS name.
                new GeneralName(GeneralName.DnsName, Subject),
                new GeneralName(GeneralName.DnsName, "localhost")
            }));
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(true));
            var certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));
            File.WriteAllBytes(pvk, Pvk((RsaPrivateCrtKeyParameters)pair.Private));
            File.WriteAllBytes(cer, certificate.GetEncoded());
        }

        /// <summary>
        /// The private exponent fills the modulus's length, the primes and CRT values half of it, each with a non-zero first byte.
        /// </summary>
        private static bool FillsItsFields(RsaPrivateCrtKeyParameters key)
        {
            int bits = key.Modulus.BitLength;
            return key.Exponent.BitLength > bits - 8
                   && new[] { key.P, key.Q, key.DP, key.DQ, key.QInv }.All(value => value.BitLength > bits / 2 - 8);
        }

        /// <summary>
        /// OpenSSL's subject hash: the first four bytes, little-endian, of the SHA-1 of the
        /// canonical name (each RDN as a SET holding the type and the lower-case UTF8String value).
        /// </summary>
        private static string SubjectHash()
        {
            var rdn = new DerSet(new DerSequence(X509Name.CN, new DerUtf8String(Subject.ToLowerInvariant())));
            using (var sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(rdn.GetDerEncoded());
                return BitConverter.ToUInt32(hash, 0).ToString("x8");
            }
        }

        /// <summary>
        /// The unencrypted PVK form: its header, then the key as a CryptoAPI private-key blob.
        /// </summary>
        private static byte[] Pvk(RsaPrivateCrtKeyParameters key)
        {
            byte[] blob;
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(DotNetUtilities.ToRSAParameters(key));
                blob = rsa.ExportCspBlob(true);
            }
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(0xb0b5f11eu);
                writer.Write(0u);
                writer.Write(1u);
                writer.Write(0u);
                writer.Write(0u);
                writer.Write((uint)blob.Length);
                writer.Write(blob);
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
