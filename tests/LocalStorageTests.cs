using System;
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
    /// the summary) run to the end, and the task arguments the scheduled runs rest on.
    /// </summary>
    public class LocalStorageTests
    {
        private static Control Find(Control root, string name)
        {
            return root.Controls.Find(name, true).First();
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
            // The schedule page's image is found under the application folder, which this process
            // may have taken as the designer's: it is named here by its full path.
            ApplicationSettings.Reload();
            var settings = (XmlElement)ApplicationSettings.AppConfig.XmlDoc.SelectSingleNode("//appSettings");
            ((XmlElement)settings.SelectSingleNode("add[@key='LocalBackupBackgroundImage']"))
                .SetAttribute("value", Path.Combine(TestPaths.Bin, "images", "LocalBackupBackground.png"));
            string tasksFolder = TaskScheduler.TaskService.TasksFolder;
            TaskScheduler.TaskService.TasksFolder = Path.Combine(dir, "tasks");
            Exception failure = null;
            try
            {
                var thread = new Thread(() =>
                {
                    bool driven = false;
                    Application.Idle += (s, e) =>
                    {
                        if (driven) return;
                        driven = true;
                        try
                        {
                            // Started as the home page starts it (-backup): files to back up, where
                            // the set goes, the schedule page (its name taken from the set), the
                            // summary, Finish.
                            Form form = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "FrmRunWizard");
                            var next = (Button)Find(form, "buttonNext");
                            Find(form, "txtFolders").Text = source;
                            next.PerformClick();
                            Find(form, "txtBackupFile").Text = setFile;
                            next.PerformClick();
                            Assert.Equal("Nightly", Find(form, "txtScheduleName").Text);
                            next.PerformClick();
                            next.PerformClick();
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
                            .Invoke(null, new object[] { new[] { "-backup" } });
                    }
                    catch (TargetInvocationException ex)
                    {
                        failure = ex.InnerException;
                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the wizard did not close");
                Assert.Null(failure);

                Assert.Equal(new[] { source }, File.ReadAllLines(setFile));
                Assert.Equal("hello", File.ReadAllText(Path.Combine(backups, "Nightly", "Docs", "a.txt")));

                using (var service = new TaskScheduler.TaskService())
                {
                    TaskScheduler.Task task = service.GetTask("Nightly");
                    Assert.Equal("Local Backup Scheduler", task.Definition.RegistrationInfo.Author);
                    var action = (TaskScheduler.ExecAction)task.Definition.Actions[0];
                    Assert.Equal("LStorage.exe", Path.GetFileName(action.Path));
                    Assert.Equal("\"Nightly\" \"full\" \"" + setFile + "\"", action.Arguments);
                    Assert.IsType<TaskScheduler.DailyTrigger>(task.Definition.Triggers.Single());
                }
            }
            finally
            {
                TaskScheduler.TaskService.TasksFolder = tasksFolder;
                ApplicationSettings.Reload();
                Directory.Delete(dir, true);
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
