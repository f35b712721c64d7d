using System;
using System.IO;
using System.Linq;
using System.Threading;
using DorbeVex.Client.Library.Wizards;
using PresentationLibW.ViewModel;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    // Issue 25: sign-up on the sign-in window (039 SignUpViewModel) through the edition's account
    // context (066 OnlineBackupWizardContext), against the server stand-in.
    public class SignUpTests
    {
        // A password that holds the login is refused before the server is asked; a sound one
        // makes the trial account on the server and signs in to it.
        [Fact]
        public void SignUpRefusesPasswordWithLoginThenMakesTheAccountAndSignsIn()
        {
            string folder = Path.Combine(Path.GetTempPath(), "signup-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder))
            {
                standIn.Start();
                var loader = new BuildLoader();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, AppDomain.CurrentDomain.BaseDirectory);
                Global.BuildLoader = loader;
                WS.Binding = new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false);
                Bootstrapper.SetupDatabase();

                string login = "gina" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.test";
                var context = new OnlineBackupWizardContext();
                var signUp = new SignUpViewModel(context) { FullName = "Gina", Username = login };

                signUp.Password = signUp.ConfirmPassword = "X" + login + "9!";
                Assert.IsType<PasswordComplexValidationException>(Run(signUp));
                Assert.False(standIn.Store.Read(d => d.Accounts.Any(a => a.UserName == login)));

                signUp.Password = signUp.ConfirmPassword = "Tr4il-Pass!word";
                Assert.Null(Run(signUp));
                Assert.True(standIn.Store.Read(d => d.Accounts.Any(a => a.UserName == login)));
                Assert.Equal(AccountAuthState.Authorized, context.AuthState);
                Assert.Equal(login, Global.Account.Login);
            }
        }

        private static Exception Run(SignUpViewModel signUp)
        {
            Exception result = null;
            using (var done = new ManualResetEventSlim())
            {
                ActionCompletedHandler completed = e => { result = e; done.Set(); };
                signUp.ActionCompleted += completed;
                signUp.SignUp.Execute();
                Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
                signUp.ActionCompleted -= completed;
            }
            return result;
        }
    }
}
