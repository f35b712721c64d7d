using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using ICommand = System.Windows.Input.ICommand;
using System.Xml.Linq;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.Wizards;
using PresentationLibW.ViewModel;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    // 039's WPF views reach their view models through their XAML bindings. WPF does not run
    // under Mono, so each link is followed from the element's binding in the XAML to the view model
    // member it names, which runs here.
    public class WpfViewsTests
    {
        private const string HomePage = "039_PresentationLibW/src/View/GenericHomePageView.xaml";
        private const string Tile = "039_PresentationLibW/src/View/BackupEngineUc.xaml";

        // The home page as the editions build it for the signed-in account: its menu's Options,
        // About, CSV reports, View logs and Log out name the view model's commands; Options opens
        // the program's options and Log out closes the page as a logout. The first tile stands on
        // the file backup view model, whose "back up now" opens the set-up wizard while no backup
        // set exists.
        [Fact]
        public void HomePageMenuAndFileTileReachTheirCommands()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wpfhome-" + Guid.NewGuid().ToString("N"));
            var buildLoader = Global.BuildLoader;
            var uiContext = UIContextHolder.Context;
            var terminator = Global.AppTerminator;
            using (var standIn = new StandIn(folder))
            {
                OnlineBackupTests.SignIn(standIn, "hal", gcpUploads: false);
                // The edition's UI half, which the set-up wizard comes from, as ValleLin loads it.
                var loader = new BuildLoaderUi();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
                Global.BuildLoader = loader;
                var context = new RecordingContext();
                UIContextHolder.Context = context;
                Global.AppTerminator = new ValleLin.AppTerminator();
                Design.Mode = false;
                try
                {
                    var home = new GenericHomePageViewModel(null);
                    foreach (var item in new[] { "OptionsMenuItem", "AboutMenuItem", "CsvReportsMenuItem", "ViewLogsMenuItem", "LogoutMenuItem" })
                        Assert.IsAssignableFrom<ICommand>(Xaml.Resolve(home, Xaml.Binding(HomePage, item, "Command")));

                    Xaml.Command(home, HomePage, "OptionsMenuItem").Execute(null);
                    Assert.True(context.OptionsShown);

                    var fileTile = Xaml.Resolve(home, Xaml.Binding(HomePage, Xaml.Elements(HomePage, "BackupEngineUc").First(), "DataContext"));
                    Assert.Same(home.FileBackupViewModel, fileTile);
                    Assert.IsAssignableFrom<ICommand>(Xaml.Resolve(fileTile, Xaml.Binding(Tile, "ButtonConfigure", "Command")));
                    Xaml.Command(fileTile, Tile, "RunBackupButton").Execute(null);
                    Assert.NotNull(context.SetupWizard);

                    Xaml.Command(home, HomePage, "LogoutMenuItem").Execute(null);
                    Assert.True(home.IsLogout);
                    Assert.True(context.Page.Closed);
                }
                finally
                {
                    Design.Mode = true;
                    UIContextHolder.Context = uiContext;
                    Global.BuildLoader = buildLoader;
                    Global.AppTerminator = terminator;
                }
            }
        }

        /// <summary>
        /// Reads the bindings of the project's XAML files (found from this file's folder) and follows
        /// their paths on a view model by reflection.
        /// </summary>
        internal static class Xaml
        {
            private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

            public static string File(string path, [CallerFilePath] string here = null) =>
                Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(here)), path);

            public static XElement[] Elements(string xaml, string localName) =>
                XDocument.Load(File(xaml)).Descendants().Where(e => e.Name.LocalName == localName).ToArray();

            public static XElement Named(string xaml, string name) =>
                XDocument.Load(File(xaml)).Descendants().Single(e => (string)e.Attribute(X + "Name") == name);

            public static string Binding(string xaml, string name, string attribute) => Binding(xaml, Named(xaml, name), attribute);

            /// <summary>
            /// The path of "{Binding Path, ...}" or "{Binding Path=Path, ...}" in the element's attribute.
            /// </summary>
            public static string Binding(string xaml, XElement element, string attribute)
            {
                var value = (string)element.Attribute(attribute);
                var match = Regex.Match(value ?? string.Empty, @"^\{Binding\s+(?:Path=)?([\w\.]+)");
                Assert.True(match.Success, xaml + ": " + attribute + " of " + element.Name.LocalName + " is no binding");
                return match.Groups[1].Value;
            }

            public static object Resolve(object source, string path)
            {
                foreach (var member in path.Split('.'))
                {
                    var property = source.GetType().GetProperty(member);
                    Assert.True(property != null, source.GetType().Name + " has no " + member);
                    source = property.GetValue(source);
                }
                return source;
            }

            public static ICommand Command(object viewModel, string xaml, string name) =>
                (ICommand)Resolve(viewModel, Binding(xaml, name, "Command"));
        }

        private sealed class RecordingContext : IContext
        {
            public readonly RecordingPage Page = new RecordingPage();
            public bool OptionsShown;
            public Wizard SetupWizard;

            public IFrmWizardHomePage FrmWizardHomePage => Page;
            public void ShowStartupWizard(StartupModes startupMode, Action<bool> completed = null) { }
            public void ShowOptions() => OptionsShown = true;
            public void OpenSetupWizard(Wizard wizard, bool allowSeparateWindow) => SetupWizard = wizard;
        }

        private sealed class RecordingPage : IFrmWizardHomePage
        {
            public bool Closed;

            public Icon Icon { get; set; }
            public string LocalBackupFile { get; set; }
            public string Text { get; set; }
            public bool ForceShowExchange { get; set; }
            public bool IsLogout { get; set; }
            public bool GoToClassicView { get; set; }
            public bool Recreate { get; set; }
            public double Left => 0;
            public double Top => 0;
            public void Close() => Closed = true;
            public void SetWindowsFormsContent(System.Windows.Forms.Control control) { }
            public void GoToHomePage() { }
            public void GoToWelcomePage(Action<StartupModes> completed) { }
            public void Hide() { }
            public void Show() { }
        }
    }
}
