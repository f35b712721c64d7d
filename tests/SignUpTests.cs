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
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Client.Core.Web.SignUp;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    // Sign-up on the sign-in window (039 SignUpViewModel) through the edition's account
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
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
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

        // A sign-up for a paid plan whose payment the server does not accept is refused with the
        // client's own PaymentFailedException, and no account is made.
        [Fact]
        public void CommercialSignUpIsRefusedAsUnpaid()
        {
            string folder = Path.Combine(Path.GetTempPath(), "signup-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder))
            {
                standIn.Start();
                string login = "paid" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.test";
                var server = new InfiniscaleServer(new DorbeVex.ObraLio.Contracts.Credentials { Login = login, Password = "Pa1d-Pass!word" },
                    new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false));
                var commercial = new Commercial { FirstName = "Paul", Email = login, PaymentPlanId = 2 };
                commercial.CreditCard.NameOnCard = "Paul".ToSecureString();
                commercial.CreditCard.CreditCardNumber = "4111111111111111".ToSecureString();
                commercial.CreditCard.CVV = "123".ToSecureString();

                Assert.Throws<PaymentFailedException>(() => server.SignUp(new DorbeVex.ObraLio.Contracts.Credentials { Login = login, Password = "Pa1d-Pass!word" }, commercial, CancellationToken.None));
                Assert.False(standIn.Store.Read(d => d.Accounts.Any(a => a.UserName == login)));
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
