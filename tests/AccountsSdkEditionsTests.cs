using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DorbeVex.Client.Library.Wizards;
using PresentationLibW.ViewModel;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    // Sign-in through the client's own auth service (as the service's start
    // joins it), the edition build it loads, and the SDK.
    public class AccountsSdkEditionsTests
    {
        // The service's start path: the web services and databases are set up, then the auth
        // service of Global signs in; the account becomes the current one and the edition build
        // (VALSAFEN.Build.Generic.dll, BuildType Generic) is loaded for the branding. A wrong
        // password and a trial past its end are refused.
        [Fact]
        public void AuthServiceSignsInAndRefusesWrongPasswordAndExpiredTrial()
        {
            string folder = Path.Combine(Path.GetTempPath(), "auth-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder))
            {
                standIn.Start();
                standIn.CreateAccount("carol", "secret1", "Carol", "carol@example.test", false, true);
                standIn.CreateAccount("dave", "secret2", "Dave", "dave@example.test", false, true);
                standIn.Store.Change(d => d.Accounts.First(a => a.UserName == "dave").SignupDate = DateTime.UtcNow.AddDays(-60));

                // The program folder is a fixed install path while Design.Mode holds (as in tests):
                // the loader is pointed at the output folder, where the editions are built.
                var loader = new BuildLoader();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
                Global.BuildLoader = loader;
                // The web services are bound as Bootstrapper.SetupWeb binds them, to this stand-in's
                // port (a sign-in rebinds them to the configured servers, so each one starts here).
                Action setupWeb = () => WS.Binding = new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false);
                setupWeb();
                Bootstrapper.SetupDatabase();
                var auth = Global.AuthServiceFactory.Create();

                var account = auth.Auth(new Credentials { Login = "carol", Password = "secret1" }, null, null);

                Assert.Same(account, Global.Account);
                Assert.True(account.IsTrial);
                Assert.Equal(standIn.BackupHost, account.CurrentBackupServerName);
                Assert.Equal("VALSAFEN.Build.Generic.GenericBuild", loader.Build.GetType().FullName);

                setupWeb();
                Assert.Throws<AuthException>(() => auth.Auth(new Credentials { Login = "carol", Password = "wrong" }, null, null));
                setupWeb();
                Assert.Throws<AuthException>(() => auth.Auth(new Credentials { Login = "dave", Password = "secret2" }, null, null));
            }
        }

        // 039 PIN step (the sign-in view models on LogInViewModelBase carry WPF menu items, which
        // Mono cannot load): the code must be exactly six digits; the entered PIN goes to the
        // account context as an email/SMS PIN, and a refusal reaches the window's completion
        // handler.
        [Fact]
        public void PinStepValidatesAndReportsARefusedPin()
        {
            var context = new RefusingAccountContext();
            var pin = new MfaAuthViewModel(context) { Pin = "12345" };
            Assert.False(pin.IsValid);
            Assert.NotNull(pin["Pin"]);

            pin.Pin = "123456";
            Assert.True(pin.IsValid);
            Assert.Null(pin["Pin"]);

            var completed = new ManualResetEventSlim();
            Exception result = null;
            pin.ActionCompleted += ex => { result = ex; completed.Set(); };
            pin.EnterPin.Execute();

            Assert.True(completed.Wait(TimeSpan.FromSeconds(10)));
            Assert.IsType<AuthException>(result);
            Assert.Equal("123456", (string)context.Pins.Single());
            Assert.Equal(MfaPinType.EmailSms, context.Pins.Single().Type);
        }

        private sealed class RefusingAccountContext : IAccountContext
        {
            public readonly List<MfaPin> Pins = new List<MfaPin>();
            public AccountAuthState AuthState => default(AccountAuthState);
            public bool IsAdmin => false;
            public IEnumerable<KeyValuePair<ApplicationType, string>> AvailableApplicationTypes => Enumerable.Empty<KeyValuePair<ApplicationType, string>>();

            public void SignIn(Credentials credentials) { throw new NotSupportedException(); }
            public void SignUp(Credentials credentials, SignUpDetails details) { throw new NotSupportedException(); }
            public void LoginAsAdmin(Credentials adminCredentials, string login) { throw new NotSupportedException(); }
            public RequestPinInfo RequestPin() { throw new NotSupportedException(); }

            public void SignInWithPin(MfaPin pin)
            {
                Pins.Add(pin);
                throw new AuthException("The security code is not valid.");
            }
            public void Logout() { }
            public bool IsAutoLogin { get; set; }
            public string[] GetAllLogins() { throw new NotSupportedException(); }
        }
    }
}
