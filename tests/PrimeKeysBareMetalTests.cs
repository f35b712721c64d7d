using System;
using System.IO;
using System.Text;
using System.Threading;
using DorbeVex.ObraLio.Contracts;
using PresentationLibW.View;
using PresentationLibW.ViewModel;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Secure.Container;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    // Issues 14 and 25: 039's Prime key set-up and bare-metal boot media pages, run without their
    // windows.
    public class PrimeKeysBareMetalTests
    {
        // Prime key set-up as PrimeKeySetupWindowHelper builds it: the wizard loads the sealed escrow
        // through the account's backup server, the entered private key opens it, and the set-up is
        // stored on the account, saved, and its key attached, so the account's key opens what its
        // public key sealed.
        [Fact]
        public void PrimeKeySetupStoresTheKeyOnTheAccount()
        {
            string folder = Path.Combine(Path.GetTempPath(), "prime-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder, 8780))
            {
                standIn.Start();
                // After the sign-in the account web services go to UrlInfiniscale (127.0.0.1:8780).
                string login = "prime" + Guid.NewGuid().ToString("N").Substring(0, 8);
                standIn.CreateAccount(login, "secret1", "Pat", "pat@example.test", false, true);
                var endpoint = P256.GenerateKeyPair();
                var escrow = new PrimeEscrowEnvelope { LegacyKey = Convert.ToBase64String(Encoding.UTF8.GetBytes("legacy")) };
                escrow.Manifest.AddEntry(AlgId.P256EciesAesGcm, endpoint.PublicKey, DateTime.UtcNow);
                standIn.Store.Find(login).EncryptionKey = escrow.Seal(endpoint.PublicKey);

                var loader = new BuildLoader();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, AppDomain.CurrentDomain.BaseDirectory);
                Global.BuildLoader = loader;
                WS.Binding = new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false);
                Bootstrapper.SetupDatabase();
                var account = Global.AuthServiceFactory.Create().Auth(new Credentials { Login = login, Password = "secret1" }, null, null);
                account.SecurityType = SecurityType.UltraSafePrime;
                Assert.True(PrimeKeySetupWindowHelper.ShouldShow(account));

                int saves = 0;
                var closed = new ManualResetEventSlim();
                using (var wizard = PrimeKeySetupWindowHelper.BuildViewModel(account, a => { Assert.Same(account, a); saves++; }))
                {
                    wizard.CloseRequested += (s, e) => closed.Set();
                    Assert.True(SpinWait.SpinUntil(() => wizard.KeyEntryStep.IsEscrowLoaded, TimeSpan.FromSeconds(20)));

                    wizard.KeyEntryStep.CandidateInput = Convert.ToBase64String(endpoint.PrivateKey);
                    wizard.KeyEntryStep.ConfirmCommand.Execute(null);

                    Assert.True(closed.Wait(TimeSpan.FromSeconds(20)));
                    Assert.Null(wizard.ErrorMessage);
                }

                Assert.Equal(1, saves);
                Assert.False(PrimeKeySetupWindowHelper.ShouldShow(account));
                Assert.True(PrimeKeyEnvelope.TryParse(account.PassPhraseEncrypted, out var envelope));
                Assert.Equal(PrimeEndpointMode.Strict, envelope.Mode);
                Assert.Equal(Convert.ToBase64String(endpoint.PublicKey), account.PublicKey);

                var key = (PrimeEnvelopeEncKey)account.GetEncKey();
                var sealedData = new MemoryStream();
                using (var writer = key.OpenEncryptingStream(sealedData, null))
                    writer.Write(new byte[] { 1, 2, 3 }, 0, 3);
                sealedData.Position = 0;
                var opened = new MemoryStream();
                using (var reader = key.OpenDecryptingStream(sealedData, null))
                    reader.CopyTo(opened);
                Assert.Equal(new byte[] { 1, 2, 3 }, opened.ToArray());
            }
        }

        // The bare-metal "create ISO" page: with the ADK found in its default folder and a target
        // file chosen, Create ISO runs the boot media builder to 100% and shows it done.
        [Fact]
        public void CreateIsoPageBuildsTheImageThroughTheBuilder()
        {
            string iso = Path.Combine(Path.GetTempPath(), "boot-" + Guid.NewGuid().ToString("N") + ".iso");
            var page = new BaremetalCreateISOViewModel(() => { });
            page.IsAdkInstalledToDefaultDirectory = true;
            page.ISOPath = iso;
            Assert.True(page.CreateISOEnabled);

            page.CreateISOCommand.Execute(null);

            Assert.True(SpinWait.SpinUntil(() => page.IsCreateISOCompleted, TimeSpan.FromSeconds(20)));
            Assert.False(page.IsCreateISORunning);
            Assert.Equal(PresentationLibW.Properties.Resources.BaremetalCreateISOPage_Done, page.CreateIsoProgressPercents);
            Assert.True(File.Exists(iso));
            File.Delete(iso);
        }
    }
}
