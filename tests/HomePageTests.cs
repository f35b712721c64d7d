using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.UI;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using Xunit;

namespace VALSAFEN.Tests
{
    // 066's WinForms home page (FrmNewWizardHomePage on FrmBaseWizardHomePage) on the
    // edition's BuildUi, as sign-in leaves it (BuildLoaderUi by the build type, Global.Account).
    public class HomePageTests
    {
        // Its "configure online backup" button hides the page, opens the edition's online backup
        // wizard in the wizard window, and brings the page back when that window closes.
        [Fact]
        public void BackupButtonOpensTheEditionsBackupWizardAndTheHomePageComesBack()
        {
            Type opened = null;
            bool pageHiddenMeanwhile = false, pageShownAfter = false;
            RunOnHomePage(page =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    var wizard = Application.OpenForms.OfType<WizardView>().FirstOrDefault();
                    if (wizard == null)
                        return;
                    timer.Stop();
                    opened = wizard.GetType();
                    pageHiddenMeanwhile = !page.Visible;
                    wizard.Close();
                };
                timer.Start();
                ((Button)page.Controls.Find("btnRunOBW", true).Single()).PerformClick();
                pageShownAfter = page.Visible;
            });

            Assert.Equal(typeof(WizardView), opened);
            Assert.True(pageHiddenMeanwhile);
            Assert.True(pageShownAfter);
        }

        // The menu's logout closes the page marked as a logout, which the program's context reads
        // to sign the user out rather than end.
        [Fact]
        public void LogoutClosesThePageMarkedAsLogout()
        {
            bool closed = false, isLogout = false;
            RunOnHomePage(page =>
            {
                page.FormClosed += (s, e) => closed = true;
                var logout = (ToolStripMenuItem)typeof(FrmNewWizardHomePage).GetField("miLogout", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
                logout.PerformClick();
                isLogout = ((IFrmWizardHomePage)page).IsLogout;
            });

            Assert.True(closed);
            Assert.True(isLogout);
        }

        private static void RunOnHomePage(Action<FrmNewWizardHomePage> act)
        {
            var buildLoader = Global.BuildLoader;
            var account = Global.Account;
            var loader = new BuildLoaderUi();
            loader.InitSpecificBuild("Generic", TestPaths.Bin);
            Global.BuildLoader = loader;
            Global.Account = new Account("homer", "secret1") { AlreadyAskedToChangeAccount = true };
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try
                {
                    using (var page = new FrmNewWizardHomePage())
                    {
                        page.Show();
                        act(page);
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            bool ended = ui.Join(TimeSpan.FromSeconds(60));
            Global.BuildLoader = buildLoader;
            Global.Account = account;

            Assert.True(ended);
            Assert.Null(failure);
        }
    }
}
