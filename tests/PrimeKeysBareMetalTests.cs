using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DorbeVex.ObraLio.Contracts;
using PresentationLibW.View;
using PresentationLibW.ViewModel;
using PresentationLibW.ViewModel.AccountTypeSelection;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Secure.Container;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    // 039's Prime key set-up and bare-metal boot media pages, run without their
    // windows.
    public class PrimeKeysBareMetalTests
    {
        // Prime key set-up on a new device, as PrimeKeySetupWindowHelper builds it: the account was
        // switched to Prime with its sealed escrow (as the account type dialog's migration does); on
        // sign-in the wizard loads the escrow through the backup server, the entered private key
        // opens it, and the set-up is stored on the account, saved, and its key attached, so the
        // account's key opens what its public key sealed.
        [Fact]
        public void PrimeKeySetupStoresTheKeyOnTheAccount()
        {
            string folder = Path.Combine(Path.GetTempPath(), "prime-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder, 8780))
            {
                // After the sign-in the account web services go to UrlInfiniscale (127.0.0.1:8780).
                var credentials = StartAndSignIn(standIn, "prime", out var migrated);
                var endpoint = P256.GenerateKeyPair();
                var escrow = new PrimeEscrowEnvelope { LegacyKey = Convert.ToBase64String(Encoding.UTF8.GetBytes("legacy")) };
                escrow.Manifest.AddEntry(AlgId.P256EciesAesGcm, endpoint.PublicKey, DateTime.UtcNow);
                migrated.InfiniscaleServer.ChangeSecureType(SecurityType.UltraSafePrime, "hash", escrow.Seal(endpoint.PublicKey), CancellationToken.None);

                var account = Global.AuthServiceFactory.Create().Auth(credentials, null, null);
                Assert.Equal(SecurityType.UltraSafePrime, account.SecurityType);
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

        // Account type choice as AccountTypeWindowHelper builds it: an account with no backups may
        // pick UltraSafe; OK changes the type on the server and saves the account. The card and OK
        // are the window's buttons (AccountTypeSelectionWindow.xaml; the card's binds the window's
        // view model).
        [Fact]
        public void AccountTypeChoiceChangesTheTypeOnTheServer()
        {
            string folder = Path.Combine(Path.GetTempPath(), "acctype-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder, 8780))
            {
                var credentials = StartAndSignIn(standIn, "kim", out var account);
                int saves = 0;
                var closed = new ManualResetEventSlim();
                var dialog = AccountTypeWindowHelper.BuildViewModel(account, a => saves++);
                dialog.CloseRequested += (s, e) => { if (e.Confirmed) closed.Set(); };
                // The view model ends its busy state before it fills the cards and picks the first.
                Assert.True(SpinWait.SpinUntil(() => !dialog.IsLoading && dialog.SelectedCard != null, TimeSpan.FromSeconds(20)));
                Assert.Equal(AccountState.Empty, dialog.AccountState);

                const string window = "039_PresentationLibW/src/View/AccountTypeSelectionWindow.xaml";
                var card = WpfViewsTests.Xaml.Binding(window, "CardButton", "Command");
                Assert.StartsWith("DataContext.", card);
                ((System.Windows.Input.ICommand)WpfViewsTests.Xaml.Resolve(dialog, card.Substring("DataContext.".Length)))
                    .Execute(dialog.Cards.Single(c => c.Type == SecurityTypeContract.UltraSafe));
                WpfViewsTests.Xaml.Command(dialog, window, "OkButton").Execute(null);

                Assert.True(closed.Wait(TimeSpan.FromSeconds(20)));
                Assert.Equal(1, saves);
                Assert.Equal(SecurityType.Ultrasafe, account.SecurityType);
                Assert.Equal(SecurityType.Ultrasafe, Global.AuthServiceFactory.Create().Auth(credentials, null, null).SecurityType);
            }
        }

        private static Credentials StartAndSignIn(StandIn standIn, string name, out Account account)
        {
            standIn.Start();
            string login = name + Guid.NewGuid().ToString("N").Substring(0, 8);
            standIn.CreateAccount(login, "secret1", name, name + "@example.test", false, true);
            var loader = new BuildLoader();
            loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
            Global.BuildLoader = loader;
            WS.Binding = new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false);
            Bootstrapper.SetupDatabase();
            account = Global.AuthServiceFactory.Create().Auth(new Credentials { Login = login, Password = "secret1" }, null, null);
            return new Credentials { Login = login, Password = "secret1" };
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

            // The build marks itself completed, then no longer running.
            Assert.True(SpinWait.SpinUntil(() => page.IsCreateISOCompleted && !page.IsCreateISORunning, TimeSpan.FromSeconds(20)));
            Assert.Equal(global::PresentationLibW.Properties.Resources.BaremetalCreateISOPage_Done, page.CreateIsoProgressPercents);
            Assert.True(File.Exists(iso));
            File.Delete(iso);
        }
    }
}
