using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DorbeVex.Client.Library.Core.TaskScheduler;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.Client.Core.Schedule;
using Xunit;

namespace VALSAFEN.Tests
{
    public class SetupProgramsTests
    {
        // 060: the installer program fills the WixSharp project from its own output folder (files,
        // shortcuts, service, custom actions) and writes the WiX source; the MSI itself needs the
        // Windows WiX tools, so the run ends with the program's own "not compiled" error.
        [Fact]
        public void InstallerWritesWixSourceFromOutputFolder()
        {
            string pc = Path.Combine(Path.GetTempPath(), "installer-" + Guid.NewGuid().ToString("N"));
            string target = Path.Combine(pc, "out", "bin");
            Directory.CreateDirectory(target);
            foreach (string name in new[] { "VALSAFEN.Installer.WixSharp.exe", "VALSAFEN.Client.dll", "Microsoft.Deployment.WindowsInstaller.dll" })
                File.Copy(Path.Combine(TestPaths.Bin, name), Path.Combine(target, name));
            File.Copy(Path.Combine(TestPaths.Bin, "VALSAFEN.Build.Home.dll"), Path.Combine(target, "VALSAFEN.Build.Home.dll"));
            File.Copy(Path.Combine(TestPaths.Bin, "VALSAFEN.Build.Home.dll"), Path.Combine(target, "VALSAFEN.Build.Home.Test.dll"));
            File.WriteAllText(Path.Combine(target, "ValleLin.exe"), "");
            File.WriteAllText(Path.Combine(target, "obralio.service.exe"), "");
            File.WriteAllText(Path.Combine(target, "RebrandConfiguration.xml"),
                "<RebrandConfiguration><ApplicationCaption>MyBackup</ApplicationCaption><ApplicationVersion>1.2.3.4</ApplicationVersion>" +
                "<Manufacturer>Vendor</Manufacturer><MsiUpgradeCode>6f3c2a8e-1b7d-4c55-9a0e-2d9e0c1b7a11</MsiUpgradeCode>" +
                "<OutputFileName>MyBackupSetup</OutputFileName><PCConfig_BuildType>Home</PCConfig_BuildType>" +
                "<CreateShortcuts>true</CreateShortcuts><IsSignPcBinaries>false</IsSignPcBinaries></RebrandConfiguration>");

            var run = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(target, "VALSAFEN.Installer.WixSharp.exe") + "\"")
            { UseShellExecute = false, WorkingDirectory = pc, RedirectStandardOutput = true, RedirectStandardError = true });
            var error = run.StandardError.ReadToEndAsync();
            string output = run.StandardOutput.ReadToEnd() + error.Result;
            run.WaitForExit(60000);

            Assert.Contains("The MSI was not compiled properly", output);
            XDocument wxs = XDocument.Load(Path.Combine(pc, "out", "MyBackupSetup.wxs"));
            var all = wxs.Descendants().ToList();
            Assert.Contains(all, e => e.Name.LocalName == "File" && ((string)e.Attribute("Source")).EndsWith("ValleLin.exe"));
            Assert.Contains(all, e => e.Name.LocalName == "Shortcut" && (string)e.Attribute("Id") == "INSTALLDIR_SHORTCUT");
            Assert.Contains(all, e => e.Name.LocalName == "ServiceInstall" && (string)e.Attribute("Name") == "sagentservice");
            Assert.Contains(all, e => e.Name.LocalName == "CustomAction" && (string)e.Attribute("Id") == "InitAccount");
            // On an upgrade the new databases go before the protected old ones are put back.
            Func<string, int> sequence = id => (int)all.Single(e => e.Name.LocalName == "Custom" && (string)e.Attribute("Action") == id).Attribute("Sequence");
            Assert.True(sequence("RemoveOldConfigs") < sequence("RestoreOldConfigs"));
            Assert.DoesNotContain(all, e => e.Name.LocalName == "File" && ((string)e.Attribute("Source")).Contains("VALSAFEN.Build.Home"));
        }
            private static string RunProgram(string exe, string arguments, string home)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(TestPaths.Bin, exe) + "\" " + arguments)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            start.EnvironmentVariables["TMPDIR"] = home;
            start.EnvironmentVariables["XDG_DATA_HOME"] = home;
            var run = Process.Start(start);
            var error = run.StandardError.ReadToEndAsync();
            string output = run.StandardOutput.ReadToEnd() + error.Result;
            Assert.True(run.WaitForExit(60000), output);
            return output;
        }

        // 029: the uninstaller removes the tasks the client's scheduler made (live protect and the
        // update notifier, matched on the creator they are stored with), keeps another vendor's task,
        // and keeps an install folder that still holds files not marked for deletion.
        [Fact]
        public void UninstallerDeletesScheduledTasksAndKeepsUnmarkedFolder()
        {
            string home = Path.Combine(Path.GetTempPath(), "uninstall-" + Guid.NewGuid().ToString("N"));
            string app = Path.Combine(home, "app dir");
            Directory.CreateDirectory(app);
            File.WriteAllText(Path.Combine(app, "ValleLin.exe.config"),
                "<configuration><appSettings><add key=\"ApplicationCaption\" value=\"ValleLin\" /></appSettings></configuration>");
            string tasks = TaskService.TasksFolder;
            TaskService.TasksFolder = Path.Combine(home, "TaskSchedulerStandIn");
            try
            {
                var engine = BackupSchedulerEngineImpl.Create(Path.Combine(app, "sosuploadagent.exe"));
                string principal = ScheduledTaskIdentity.Current().PrincipalName;
                engine.ScheduleUpdateNotifier(principal, false);
                engine.RunLiveProtect("ann", principal, false);
                using (var service = new TaskService())
                {
                    var other = service.NewTask();
                    other.RegistrationInfo.Author = "Other Vendor";
                    other.Actions.Add(new ExecAction("/usr/bin/true"));
                    service.RootFolder.RegisterTaskDefinition("Other Vendor Updater", other, TaskCreation.Create, principal);
                }
                Assert.Equal(3, Directory.GetFiles(TaskService.TasksFolder).Length);

                RunProgram("Uninstaller.exe", "\"" + app + "\" \"hideRebootPrompt\"", home);

                string log = File.ReadAllText(Path.Combine(home, "Uninstall.log"));
                Assert.Contains("is not marked for deletion", log);
                using (var service = new TaskService())
                    Assert.Equal("Other Vendor Updater", Assert.Single(service.RootFolder.AllTasks).Name);
                Assert.True(File.Exists(Path.Combine(app, "ValleLin.exe.config")));

                // The common data folder it cleans is the caption's, or the company's one when the
                // installer passes a company name before the flag (one with a space, which Mono quotes).
                string common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                Assert.Contains("[" + Path.Combine(common, "ValleLin", "config.xml") + "]", log);
                string acme = Path.Combine(home, "acme");
                Directory.CreateDirectory(acme);
                RunProgram("Uninstaller.exe", "\"" + app + "\" \"Acme Corp\" hideRebootPrompt", acme);
                Assert.Contains("[" + Path.Combine(common, "Acme Corp", "ValleLin", "config.xml") + "]",
                    File.ReadAllText(Path.Combine(acme, "Uninstall.log")));
            }
            finally
            {
                TaskService.TasksFolder = tasks;
            }
        }

        // 065: the shortcut actions read the install folder's config and, with no installer
        // shortcut (.lnk) in it, leave the desktop and registry alone.
        [Fact]
        public void ShortcutActionsWithoutInstallerShortcutChangeNothing()
        {
            string home = Path.Combine(Path.GetTempPath(), "shortcuts-" + Guid.NewGuid().ToString("N"));
            string app = Path.Combine(home, "app dir");
            Directory.CreateDirectory(app);
            File.WriteAllText(Path.Combine(app, "ValleLin.exe.config"),
                "<configuration><appSettings><add key=\"ApplicationCaption\" value=\"ValleLin\" /></appSettings></configuration>");

            RunProgram("ShortcutActions.exe", "\"" + app + "\"", home);

            string log = File.ReadAllText(Path.Combine(home, "ShortcutActions._log"));
            Assert.Contains("AppPath = [" + app + "]", log);
            Assert.Contains("No original icon founded. Exiting...", log);
        }
    }
}
