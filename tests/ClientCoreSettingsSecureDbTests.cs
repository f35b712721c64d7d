using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using VALSAFEN.Client.Core.Secure.Container;
using Xunit;

namespace VALSAFEN.Tests
{
    // 045 chunk B: settings, secure storage and the local database.
    public class ClientCoreSettingsSecureDbTests
    {
        // UltraSafe Prime: data sealed to an endpoint's public key opens with its private key only.
        [Fact]
        public void EnvelopeStreamOpensWithRecipientKeyAndRefusesAnother()
        {
            var recipient = P256.GenerateKeyPair();
            var other = P256.GenerateKeyPair();
            var encapsulator = new P256EciesEncapsulator();
            var registry = new Dictionary<AlgId, IKeyEncapsulator> { { encapsulator.AlgId, encapsulator } };
            var data = Enumerable.Range(0, 150000).Select(i => (byte)(i * 7)).ToArray();

            var sealedData = new MemoryStream();
            using (var writer = new EnvelopeWriteStream(sealedData, recipient.PublicKey, encapsulator, leaveOpen: true))
                writer.Write(data, 0, data.Length);

            var opened = new MemoryStream();
            sealedData.Position = 0;
            using (var reader = new EnvelopeReadStream(sealedData, recipient.PrivateKey, registry, leaveOpen: true))
                reader.CopyTo(opened);
            Assert.Equal(data, opened.ToArray());

            sealedData.Position = 0;
            Assert.Throws<CryptographicException>(() => new EnvelopeReadStream(sealedData, other.PrivateKey, registry, leaveOpen: true));

            // A cut-off envelope is refused, not returned short.
            var cut = new MemoryStream(sealedData.ToArray().Take((int)sealedData.Length - 20).ToArray());
            using (var reader = new EnvelopeReadStream(cut, recipient.PrivateKey, registry))
                Assert.Throws<CryptographicException>(() => reader.CopyTo(new MemoryStream()));
        }

        // The escrow wrap carries its AlgId and refuses a wrong key or a changed header.
        [Fact]
        public void EscrowWrapRefusesWrongKeyAndChangedHeader()
        {
            var recipient = P256.GenerateKeyPair();
            var secret = Encoding.UTF8.GetBytes("legacy-key-hex");

            var blob = PrimeLegacyKeyEscrow.Wrap(AlgId.P256EciesAesGcm, recipient.PublicKey, secret);
            Assert.True(PrimeLegacyKeyEscrow.TryPeekAlgId(blob, out var peeked));
            Assert.Equal(AlgId.P256EciesAesGcm, peeked);
            Assert.Equal(secret, PrimeLegacyKeyEscrow.Unwrap(recipient.PrivateKey, blob, out _));

            Assert.Throws<CryptographicException>(() => PrimeLegacyKeyEscrow.Unwrap(P256.GenerateKeyPair().PrivateKey, blob, out _));
            blob[1] = (byte)AlgId.X25519HpkeChaChaPoly;
            Assert.Throws<CryptographicException>(() => PrimeLegacyKeyEscrow.Unwrap(recipient.PrivateKey, blob, out _));
        }

        // Convenient mode: the private key comes back with the passphrase; a wrong one is refused.
        [Fact]
        public void ConvenientWrapNeedsThePassphrase()
        {
            var pair = P256.GenerateKeyPair();
            var wrapped = EnvelopeKeyMaterial.WrapForConvenient(pair.PrivateKey, "correct horse");

            Assert.Equal(pair.PublicKey, P256.DerivePublicKey(EnvelopeKeyMaterial.UnwrapForConvenient(wrapped, "correct horse")));
            Assert.Throws<CryptographicException>(() => EnvelopeKeyMaterial.UnwrapForConvenient(wrapped, "wrong"));
        }
    }
}
