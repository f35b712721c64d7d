using System;
using System.IO;
using System.Linq;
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
    // Issues 8, 25 and 21: sign-in through the client's own auth service (as the service's start
    // joins it), the edition build it loads, and the SDK.
    public class AccountsSdkEditionsTests
    {
        // The program's settings (app.config UrlInfiniscale) point at the stand-in on this port.
        private const int StandInPort = 8780;

        // The service's start path: the web services and databases are set up, then the auth
        // service of Global signs in; the account becomes the current one and the edition build
        // (VALSAFEN.Build.Generic.dll, BuildType Generic) is loaded for the branding. A wrong
        // password and a trial past its end are refused.
        [Fact]
        public void AuthServiceSignsInAndRefusesWrongPasswordAndExpiredTrial()
        {
            string folder = Path.Combine(Path.GetTempPath(), "auth-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder, StandInPort))
            {
                standIn.Start();
                standIn.CreateAccount("carol", "secret1", "Carol", "carol@example.test", false, true);
                standIn.CreateAccount("dave", "secret2", "Dave", "dave@example.test", false, true);
                standIn.Store.Change(d => d.Accounts.First(a => a.UserName == "dave").SignupDate = DateTime.UtcNow.AddDays(-60));

                // The program folder is a fixed install path while Design.Mode holds (as in tests):
                // the loader is pointed at the output folder, where the editions are built.
                var loader = new BuildLoader();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, AppDomain.CurrentDomain.BaseDirectory);
                Global.BuildLoader = loader;
                Bootstrapper.SetupWeb();
                Bootstrapper.SetupDatabase();
                var auth = Global.AuthServiceFactory.Create();

                var account = auth.Auth(new Credentials { Login = "carol", Password = "secret1" }, null, null);

                Assert.Same(account, Global.Account);
                Assert.True(account.IsTrial);
                Assert.Equal(standIn.BackupHost, account.CurrentBackupServerName);
                Assert.Equal("VALSAFEN.Build.Generic.GenericBuild", loader.Build.GetType().FullName);

                Assert.Throws<AuthException>(() => auth.Auth(new Credentials { Login = "carol", Password = "wrong" }, null, null));
                Assert.Throws<AuthException>(() => auth.Auth(new Credentials { Login = "dave", Password = "secret2" }, null, null));
            }
        }
    }
}
