using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.Wizards.Steps;
using VALSAFEN.Build.Generic;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    // ValleLin as its exe starts it (Programm.Main hands on to
    // fmMain.ApplicationStart). Sign-in loads the edition's BuildUi (BuildLoaderUi, by the build type,
    // from the program folder: xunit's shadow copy is off, see xunit.runner.json) and
    // initializes it; the window shown then follows Config.ShowWizard: the home page that the
    // edition builds is WPF (039 GenericHomePageView), which Mono cannot load, so the run takes the
    // classic view, the code's own switch.
    public class ValleLinRunTests
    {
        // Started with a login and password of an account on the stand-in, the start signs in,
        // takes the Generic edition's GenericBuildUi (its set-up wizard on WizardBuilderGeneric) and
        // opens the classic view (Config.ShowWizard false) for the account. (Logging out opens the
        // WPF sign-in window, which Mono cannot load.)
        [Fact]
        public void StartSignsInWithTheGenericEditionAndOpensTheClassicView()
        {
            string folder = Path.Combine(Path.GetTempPath(), "vallelin-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder))
            {
                standIn.Start();
                // The program's servers (the config's addresses on 127.0.0.1:8780) are this
                // stand-in's, on a free port (again if a setting was read before the change took);
                // the config is read again after the run.
                do
                {
                    ApplicationSettings.Reload();
                    foreach (XmlElement add in ApplicationSettings.AppConfig.XmlDoc.SelectNodes("//appSettings/add"))
                        add.SetAttribute("value", add.GetAttribute("value").Replace("http://127.0.0.1:8780", standIn.BaseUrl));
                }
                while (ApplicationSettings.UrlInfiniscale != standIn.BaseUrl);
                standIn.CreateAccount("frank", "secret1", "Frank", "frank@example.test", false, true);

                FrmClassicView view = null;
                Exception failure = null;
                string login = null;
                BuildUi buildUi = null;
                Type[] setupSteps = null;
                Config.Instance.ShowWizard = false;
                // The program's own folder, as the exe answers outside design mode (another test of
                // this process may have read the design-mode folder first, which the context keeps).
                var sharedContext = Context.I;
                // The start sets the program's factories and build loader on Global; the other
                // tests of this process get theirs back after it.
                var authServiceFactory = Global.AuthServiceFactory;
                var buildLoader = Global.BuildLoader;
                Context.I = new ProgramFolderContext(sharedContext);
                var ui = new Thread(() =>
                {
                    try
                    {
                        // A control's handle gives this thread its message queue first: Mono
                        // attaches a timer only to a thread that has one, and this process may have
                        // shown forms on other threads before.
                        using (var control = new Control())
                            control.Handle.ToString();
                        var timer = new System.Windows.Forms.Timer { Interval = 200 };
                        timer.Tick += (s, e) =>
                        {
                            view = Application.OpenForms.OfType<FrmClassicView>().FirstOrDefault();
                            if (view == null)
                                return;
                            timer.Stop();
                            try
                            {
                                login = Global.Account.Login;
                                buildUi = Global.BuildLoader.BuildUi();
                                setupSteps = buildUi.WizardBuilder.BuildSetupWizard(buildUi.Context).Steps.Select(step => step.GetType()).ToArray();
                            }
                            catch (Exception ex)
                            {
                                failure = ex;
                            }
                            // Mono posts the end of the loop to the context's main form, else to a
                            // window of the process's first WinForms thread.
                            ((ApplicationContext)UIContextHolder.Context).MainForm = view;
                            Application.ExitThread();
                        };
                        timer.Start();
                        ValleLinLib.fmMain.ApplicationStart(new[] { "-login", "frank", "-password", "secret1" });
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    finally
                    {
                        Design.Mode = true;
                    }
                });
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                Assert.True(ui.Join(TimeSpan.FromSeconds(90)));
                Context.I = sharedContext;
                ApplicationSettings.Reload();
                Global.AuthServiceFactory = authServiceFactory;
                Global.BuildLoader = buildLoader;

                Assert.Null(failure);
                Assert.NotNull(view);
                Assert.Equal("frank", login);
                Assert.IsType<GenericBuildUi>(buildUi);
                Assert.Equal(new[] { typeof(ChangeAccountTypeStep), typeof(ConfirmPassPhraseStep), typeof(ScannerStep), typeof(BackupsetStepGeneric), typeof(SchedulerStep) }, setupSteps);
            }
        }

        private class ProgramFolderContext : VALSAFEN.SharedContext.ISharedContext
        {
            private readonly VALSAFEN.SharedContext.ISharedContext _context;

            public ProgramFolderContext(VALSAFEN.SharedContext.ISharedContext context)
            {
                _context = context;
            }

            public VALSAFEN.SharedContext.Logging.ISharedLogManager LogManager => _context.LogManager;

            public string ApplicationFolder => TestPaths.Bin;
        }
    }
}
