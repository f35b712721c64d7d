using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.UserControls.Options;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;
using CacheLevel = VALSAFEN.Client.Core.AccountManagement.CacheLevel;

namespace VALSAFEN.Tests
{
    // Issues 17 and 24: the client's windows as ValleLin opens them for the signed-in account.
    public class ClientUiTests
    {
        // The options window as ValleLinContext.ShowOptions opens it: the caching page shows the
        // account's level; choosing "always" and OK saves it to the account, which reads it back.
        [Fact]
        public void OptionsSaveTheCachingLevelOfTheAccount()
        {
            string folder = Path.Combine(Path.GetTempPath(), "options-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder))
            {
                standIn.Start();
                // A new login each run: the client's account database outlives the run.
                string login = "erin" + Guid.NewGuid().ToString("N").Substring(0, 8);
                standIn.CreateAccount(login, "secret1", "Erin", "erin@example.test", false, true);
                var loader = new BuildLoader();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
                Global.BuildLoader = loader;
                // The web services are bound as Bootstrapper.SetupWeb binds them, to this stand-in's
                // port (another stand-in may hold the configured one).
                WS.Binding = new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false);
                Bootstrapper.SetupDatabase();
                var account = Global.AuthServiceFactory.Create().Auth(new Credentials { Login = login, Password = "secret1" }, null, null);
                Assert.Equal(CacheLevel.Intelligent, account.CacheLevel);

                // Outside the designer, as ValleLin's start sets it, the pages load the settings.
                Design.Mode = false;
                try
                {
                    using (var options = new FrmOptions(AgentServiceClient.Instance))
                    {
                        options.Show();
                        var caching = Find<OptionsCaching>(options);
                        Assert.True(Field<RadioButton>(caching, "rbMinimal").Checked);

                        Field<RadioButton>(caching, "rbNormal").Checked = true;
                        Field<Button>(options, "btnOK").PerformClick();

                        Assert.Equal(DialogResult.OK, options.DialogResult);
                    }
                }
                finally
                {
                    Design.Mode = true;
                }

                Assert.Equal(CacheLevel.Always, Global.Account.CacheLevel);
                Assert.Equal(CacheLevel.Always, new AccountRepository(DB.Config()).Load(login).CacheLevel);
            }
        }

        private static T Find<T>(Control parent) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                if (control is T found)
                    return found;
                var inner = Find<T>(control);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }
    }
}
