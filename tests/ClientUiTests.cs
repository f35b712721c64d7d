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
    // The client's windows as ValleLin opens them for the signed-in account.
    public class ClientUiTests
    {
        // The options window as ValleLinContext.ShowOptions opens it: the caching page shows the
        // account's level; choosing "always", a daily transfer limit, an exclude filter list and
        // e-mailed reports to a comma-separated list, OK saves them (a limit under 100 MB, then a
        // list with an entry that is no address, is refused first, the window staying open), and
        // the window opened again shows what was saved.
        [Fact]
        public void OptionsKeepWhatTheirPagesSavedAndRefuseAnInvalidLimit()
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
                        ShowPage(options, "Throttling");
                        Find<CheckBox>(options, "cbxThrottlingEnabled").Checked = true;
                        var limit = Find<NumericUpDown>(options, "tbxAllowedSize");
                        limit.Value = 50;
                        ShowPage(options, "Filter lists");
                        Find<RadioButton>(options, "rbEnableExcludeFilterList").Checked = true;
                        Find<Control>(options, "txtExcludeFilesFilterList").Text = "*.tmp";
                        ShowPage(options, "Backup Reporting");
                        Find<CheckBox>(options, "chkSendEmailReport").Checked = true;
                        Find<Control>(options, "textBoxEmails").Text = "erin@example.test, nothing";

                        Assert.NotNull(AnswerMessage(() => Field<Button>(options, "btnOK").PerformClick()));
                        Assert.Equal(DialogResult.None, options.DialogResult);
                        Assert.Equal(CacheLevel.Intelligent, Global.Account.CacheLevel);

                        limit.Value = 500;
                        Assert.NotNull(AnswerMessage(() => Field<Button>(options, "btnOK").PerformClick()));
                        Assert.Equal(DialogResult.None, options.DialogResult);
                        Find<Control>(options, "textBoxEmails").Text = "erin@example.test, erin2@example.test";
                        Assert.Null(AnswerMessage(() => Field<Button>(options, "btnOK").PerformClick()));
                        Assert.Equal(DialogResult.OK, options.DialogResult);
                    }

                    using (var options = new FrmOptions(AgentServiceClient.Instance))
                    {
                        options.Show();
                        Assert.True(Field<RadioButton>(Find<OptionsCaching>(options), "rbNormal").Checked);
                        Assert.True(Find<CheckBox>(options, "cbxThrottlingEnabled").Checked);
                        Assert.Equal(500, Find<NumericUpDown>(options, "tbxAllowedSize").Value);
                        ShowPage(options, "Filter lists");
                        Assert.True(Find<RadioButton>(options, "rbEnableExcludeFilterList").Checked);
                        Assert.Equal("*.tmp", Find<Control>(options, "txtExcludeFilesFilterList").Text);
                        ShowPage(options, "Backup Reporting");
                        Assert.True(Find<CheckBox>(options, "chkSendEmailReport").Checked);
                        Assert.Equal("erin@example.test, erin2@example.test", Find<Control>(options, "textBoxEmails").Text);
                    }
                }
                finally
                {
                    Design.Mode = true;
                }

                Assert.Equal(CacheLevel.Always, new AccountRepository(DB.Config()).Load(login).CacheLevel);
            }
        }

        // The password page changes the password on the server and in the account only when the
        // current password typed is the account's own.
        [Fact]
        public void PasswordPageChangesThePasswordOnlyWithTheCurrentOne()
        {
            string folder = Path.Combine(Path.GetTempPath(), "password-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder))
            {
                string login = OnlineBackupTests.SignIn(standIn, "paul", false);
                Design.Mode = false;
                try
                {
                    using (var options = new FrmOptions(AgentServiceClient.Instance))
                    {
                        options.Show();
                        ShowPage(options, "Change password");
                        var page = Find<OptionsChangePassword>(options);
                        Find<Control>(page, "txtCurrentPassword").Text = "wrong1";
                        Find<Control>(page, "txtNewPassword").Text = "secret2";
                        Find<Control>(page, "txtConfirmPassword").Text = "secret2";
                        var change = Find<Button>(page, "btnChangePassword");
                        Assert.True(change.Enabled);
                        AnswerMessage(change.PerformClick);
                        Assert.Null(standIn.Store.SignIn(login, "secret2", null));
                        Assert.Equal("secret1", Global.Account.Password);

                        Find<Control>(page, "txtCurrentPassword").Text = "secret1";
                        AnswerMessage(change.PerformClick);
                    }
                }
                finally
                {
                    Design.Mode = true;
                    ApplicationSettings.Reload();
                }

                Assert.NotNull(standIn.Store.SignIn(login, "secret2", null));
                Assert.Equal("secret2", Global.Account.Password);
                Assert.Equal("secret2", new AccountRepository(DB.Config()).Load(login).Password);
            }
        }

        // Runs an action that opens a message box, closes the box once it opens and gives back its
        // window (null when none opened).
        private static Form AnswerMessage(Action act)
        {
            Form shown = null;
            var answer = new System.Windows.Forms.Timer { Interval = 100 };
            answer.Tick += (s, e) =>
            {
                shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (shown == null)
                    return;
                answer.Stop();
                shown.Close();
            };
            answer.Start();
            act();
            answer.Dispose();
            return shown;
        }

        private static void ShowPage(FrmOptions options, string caption)
        {
            var pages = Field<ListBox>(options, "lstPages");
            pages.SelectedIndex = pages.Items.IndexOf(caption);
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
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
