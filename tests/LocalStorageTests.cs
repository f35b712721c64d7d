using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.TaskSheduler;
using DorbeVex.Client.Library.UI.OldWizards.Local;
using Xunit;
using TaskScheduler = Microsoft.Win32.TaskScheduler;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// 027's LStorage.exe: its local backup wizard (the control's stand-in, 066's schedule page,
    /// the summary) run to the end, the scheduled task's run, the restore page, and the task
    /// arguments the scheduled runs rest on.
    /// </summary>
    public class LocalStorageTests
    {
        private static Control Find(Control root, string name)
        {
            return root.Controls.Find(name, true).First();
        }

        /// <summary>
        /// Runs LStorage's Main with the arguments on a UI thread, drives its window once it is
        /// idle, and waits for the program to end.
        /// </summary>
        private static void RunLStorage(string[] args, Action<Form> drive)
        {
            // The schedule page's image is found under the application folder, which this process
            // may have taken as the designer's: it is named here by its full path.
            ApplicationSettings.Reload();
            var settings = (XmlElement)ApplicationSettings.AppConfig.XmlDoc.SelectSingleNode("//appSettings");
            ((XmlElement)settings.SelectSingleNode("add[@key='LocalBackupBackgroundImage']"))
                .SetAttribute("value", Path.Combine(TestPaths.Bin, "images", "LocalBackupBackground.png"));
            Exception failure = null;
            var thread = new Thread(() =>
            {
                bool driven = false;
                Application.Idle += (s, e) =>
                {
                    if (driven) return;
                    driven = true;
                    try
                    {
                        drive(Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "FrmRunWizard"));
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                        Application.ExitThread();
                    }
                };
                try
                {
                    Assembly.Load("LStorage").GetType("LStorage.Program")
                        .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                        .Invoke(null, new object[] { args });
                }
                catch (TargetInvocationException ex)
                {
                    failure = ex.InnerException;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            bool ended = thread.Join(TimeSpan.FromSeconds(60));
            ApplicationSettings.Reload();
            Assert.True(ended, "the wizard did not close");
            Assert.Null(failure);
        }

        [Fact]
        public void LStorage_LocalBackupWizard_SavesTheSetToAFolderAndSchedulesIt()
        {
            string dir = Path.Combine(Path.GetTempPath(), "LStorageTest_" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(dir, "Docs");
            string backups = Path.Combine(dir, "Backups");
            string setFile = Path.Combine(backups, "Nightly.bks");
            Directory.CreateDirectory(source);
            Directory.CreateDirectory(backups);
            File.WriteAllText(Path.Combine(source, "a.txt"), "hello");
            string tasksFolder = TaskScheduler.TaskService.TasksFolder;
            TaskScheduler.TaskService.TasksFolder = Path.Combine(dir, "tasks");
            try
            {
                // Started as the home page starts it (-backup): files to back up, where the set
                // goes, the schedule page (its name taken from the set), the summary, Finish with
                // its "Go to the home page": the wizard opens again at its first page, whose
                // Cancel ends the program.
                RunLStorage(new[] { "-backup" }, form =>
                {
                    var next = (Button)Find(form, "buttonNext");
                    Find(form, "txtFolders").Text = source;
                    next.PerformClick();
                    Find(form, "txtBackupFile").Text = setFile;
                    next.PerformClick();
                    Assert.Equal("Nightly", Find(form, "txtScheduleName").Text);
                    // The daily frequency shows its time picker inside the timing group, the other panels hidden.
                    Control daily = Find(form, "pnlDaily");
                    Assert.True(Find(form, "dtpTime").Visible);
                    Assert.False(Find(form, "pnlWeekly").Visible);
                    Assert.True(daily.Top >= 0 && daily.Bottom <= daily.Parent.Height);
                    next.PerformClick();
                    next.PerformClick();
                    Form home = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "FrmRunWizard");
                    Assert.NotSame(form, home);
                    Assert.True(Find(home, "txtFolders").Visible);
                    ((Button)Find(home, "buttonCancel")).PerformClick();
                });

                Assert.Equal(new[] { source }, File.ReadAllLines(setFile));
                Assert.Equal("hello", File.ReadAllText(Path.Combine(backups, "Nightly", "Docs", "a.txt")));

                TaskScheduler.ExecAction action;
                using (var service = new TaskScheduler.TaskService())
                {
                    TaskScheduler.Task task = service.GetTask("Nightly");
                    Assert.Equal("Local Backup Scheduler", task.Definition.RegistrationInfo.Author);
                    action = (TaskScheduler.ExecAction)task.Definition.Actions[0];
                    Assert.Equal("\"Nightly\" \"full\" \"" + setFile + "\"", action.Arguments);
                    Assert.IsType<TaskScheduler.DailyTrigger>(task.Definition.Triggers.Single());
                }

                // The task's command line, as the scheduler would run it, backs the changed file up.
                File.WriteAllText(Path.Combine(source, "a.txt"), "changed");
                using (var run = Process.Start(new ProcessStartInfo("mono", "\"" + action.Path + "\" " + action.Arguments)
                    { UseShellExecute = false, WorkingDirectory = action.WorkingDirectory }))
                {
                    Assert.True(run.WaitForExit(60000));
                    Assert.Equal(0, run.ExitCode);
                }
                Assert.Equal("changed", File.ReadAllText(Path.Combine(backups, "Nightly", "Docs", "a.txt")));
            }
            finally
            {
                TaskScheduler.TaskService.TasksFolder = tasksFolder;
                Directory.Delete(dir, true);
            }
        }

        // LStorage -restore "<set file>": the restore page copies the set's copy into the folder
        // it asks for, and the program ends.
        [Fact]
        public void LStorage_RestorePage_CopiesTheSetsFoldersIntoTheFolderGiven()
        {
            string dir = Path.Combine(Path.GetTempPath(), "LStorageTest_" + Guid.NewGuid().ToString("N"));
            string setFile = Path.Combine(dir, "Backups", "Nightly.bks");
            string restored = Path.Combine(dir, "Restored");
            var bytes = new byte[70000];
            new Random(45).NextBytes(bytes);
            Directory.CreateDirectory(Path.Combine(dir, "Backups", "Nightly", "Docs", "sub"));
            Directory.CreateDirectory(Path.Combine(dir, "Backups", "Nightly", "Pics"));
            File.WriteAllLines(setFile, new[] { Path.Combine(dir, "Docs"), Path.Combine(dir, "Pics") });
            File.WriteAllText(Path.Combine(dir, "Backups", "Nightly", "Docs", "sub", "a.txt"), "hello");
            File.WriteAllBytes(Path.Combine(dir, "Backups", "Nightly", "Pics", "p.bin"), bytes);
            try
            {
                RunLStorage(new[] { "-restore", setFile }, form =>
                {
                    Assert.Equal(setFile, Find(form, "txtRestoreFile").Text);
                    Find(form, "txtRestoreFolder").Text = restored;
                    ((Button)Find(form, "buttonNext")).PerformClick();
                });

                Assert.Equal("hello", File.ReadAllText(Path.Combine(restored, "Docs", "sub", "a.txt")));
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(restored, "Pics", "p.bin")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // A set file that is not there fails the restore page (the control's failure
        // event; the page stays, and Cancel ends the program) and the scheduled run (its message,
        // exit code 1), where both crashed.
        [Fact]
        public void MissingSetFile_FailsTheRestorePageAndTheRunner()
        {
            string setFile = Path.Combine(Path.GetTempPath(), "LStorageTest_" + Guid.NewGuid().ToString("N"), "None.bks");
            RunLStorage(new[] { "-restore", setFile }, form =>
            {
                ((Button)Find(form, "buttonNext")).PerformClick();
                Assert.True(Find(form, "txtRestoreFile").Visible);
                ((Button)Find(form, "buttonCancel")).PerformClick();
            });

            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(TestPaths.Bin, "LocalBackupRunner.exe") + "\" \"Nightly\" \"full\" \"" + setFile + "\"")
                { UseShellExecute = false, RedirectStandardError = true };
            using (var run = Process.Start(start))
            {
                string error = run.StandardError.ReadToEnd();
                Assert.True(run.WaitForExit(60000));
                Assert.Equal(1, run.ExitCode);
                Assert.StartsWith("Nightly: Could not find", error);
            }
        }

        // The task's arguments are read back into mode and set file when a schedule or its set is
        // edited.
        [Fact]
        public void ScheduledTaskArguments_ReadBackIntoModeAndSetFile()
        {
            string mode, file;

            LocalBackupWizard.ParseSchedulerArguments(
                TaskService.GetParametersForLocalBackup("Daily", "full", "/b/x y.bks"), out mode, out file);
            Assert.Equal("full", mode);
            Assert.Equal("/b/x y.bks", file);

            // The control's own form names mode and set only.
            LocalBackupWizard.ParseSchedulerArguments("\"incremental\" \"/b/set.bks\"", out mode, out file);
            Assert.Equal("incremental", mode);
            Assert.Equal("/b/set.bks", file);

            // A bare file name is a set in the default mode.
            LocalBackupWizard.ParseSchedulerArguments("/b/set.bks", out mode, out file);
            Assert.Equal("default", mode);
            Assert.Equal("/b/set.bks", file);
        }
    }
}
