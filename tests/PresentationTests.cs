using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NBitcoin;
using PresentationLibW.ViewModel;
using PresentationLibW.ViewModel.AccountTypeSelection;
using PresentationLibW.ViewModel.KeyRecovery;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using Xunit;

namespace VALSAFEN.Tests
{
    // 039's view models that need no window. The account type dialog's view model builds the key
    // delivery sink (BitmapSource, PresentationCore), which Mono cannot load, so it is not run here.
    public class PresentationTests
    {
        // Key set-up: the recovery phrase made from a private key is the standard BIP-39 phrase
        // of that key, and reading the phrase (or the key in Base64) back gives the same key.
        [Fact]
        public void KeySetupPhraseRestoresTheKey()
        {
            var key = Enumerable.Range(1, 32).Select(i => (byte)(i * 7)).ToArray();
            var generator = new Bip39RecoveryPhraseGenerator();

            var phrase = generator.GeneratePhrase(key);

            Assert.Equal(24, phrase.Length);
            Assert.Equal(new Mnemonic(Wordlist.English, key).Words, phrase);
            Assert.True(PrimeRecoveryKeyParser.TryParse(string.Join(" ", phrase), generator, out var fromPhrase));
            Assert.Equal(key, fromPhrase);
            Assert.True(PrimeRecoveryKeyParser.TryParse(Convert.ToBase64String(key), generator, out var fromBase64));
            Assert.Equal(key, fromBase64);
        }

        // A phrase with one word swapped fails its checksum; a key of the wrong length is refused.
        [Fact]
        public void KeySetupRefusesAlteredPhraseAndShortKey()
        {
            var generator = new Bip39RecoveryPhraseGenerator();
            var phrase = generator.GeneratePhrase(new byte[32]);
            phrase[3] = phrase[3] == "zoo" ? "abandon" : "zoo";

            Assert.False(PrimeRecoveryKeyParser.TryParse(string.Join(" ", phrase), generator, out _));
            Assert.False(PrimeRecoveryKeyParser.TryParse(Convert.ToBase64String(new byte[16]), generator, out _));
        }

        // The check that the user wrote the phrase down is met only when every asked word matches.
        [Fact]
        public void KeySetupRecallCheckNeedsEveryWord()
        {
            var phrase = new Bip39RecoveryPhraseGenerator().GeneratePhrase(new byte[32].Select((b, i) => (byte)i).ToArray());
            var challenge = new MnemonicRecallChallenge(phrase);

            foreach (var entry in challenge.Entries.Skip(1))
                entry.Entered = phrase[entry.WordNumber - 1];
            challenge.Entries[0].Entered = "wrong";
            Assert.False(challenge.IsSatisfied);

            challenge.Entries[0].Entered = " " + phrase[challenge.Entries[0].WordNumber - 1].ToUpperInvariant();
            Assert.True(challenge.IsSatisfied);
        }

        // Passphrase recovery: the passphrase is protected and verified; a refused one shows the
        // error and gives nothing back, the right one is returned protected.
        [Fact]
        public async Task PassphraseRecoveryVerifiesTheProtectedPassphrase()
        {
            var vm = new UltraSafeMaxRecoveryViewModel(ProtectString.Protect,
                (encrypted, ct) => ProtectString.Unprotect(encrypted) == "correct horse" ? Task.CompletedTask : throw new InvalidOperationException("Wrong passphrase"));

            vm.PassPhrase = "battery staple";
            Assert.Null(await vm.TryConfirmAsync(CancellationToken.None));
            Assert.Equal("Wrong passphrase", vm.ErrorMessage);

            vm.PassPhrase = "correct horse";
            Assert.Equal("correct horse", ProtectString.Unprotect(await vm.TryConfirmAsync(CancellationToken.None)));
            Assert.False(vm.HasError);
        }

        // Proxy settings: with the proxy off the form is valid whatever the port field holds, and
        // saving succeeds and keeps the stored port when the field is not a valid port.
        [Fact]
        public void ProxyOffSavesWithoutAnInvalidPort()
        {
            System.IO.Directory.CreateDirectory(ApplicationSettings.CommonApplicationDataFolder);
            int stored = InternetSettings.Instance.Port;
            foreach (var port in new[] { "abc", "70000" })
            {
                var vm = new ProxySettingsViewModel { ProxyEnable = false, Port = port };
                var completed = new TaskCompletionSource<Exception>();
                vm.ActionCompleted += e => completed.TrySetResult(e);
                Assert.True(vm.IsEnabled);

                vm.Save.Execute();

                Assert.True(completed.Task.Wait(10000));
                Assert.Null(completed.Task.Result);
                Assert.Equal(stored, InternetSettings.Instance.Port);
            }
        }
    }
}
