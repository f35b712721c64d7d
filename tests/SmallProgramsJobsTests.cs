using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    public class SmallProgramsJobsTests
    {
        private static Process StartProgram(string home, string exe, string arguments)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + arguments)
            { UseShellExecute = false };
            start.EnvironmentVariables["HOME"] = home;
            return Process.Start(start);
        }

        private static void Stop(Process run)
        {
            if (!run.HasExited)
                run.Kill();
            run.WaitForExit();
        }

        private static bool WaitFor(Func<bool> condition, int seconds)
        {
            for (int i = 0; i < seconds * 2; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(500);
            }
            return condition();
        }

        // A script in the upload agent's place (the built one set aside until the test ends) records
        // the arguments it is started with.
        private static string PlaceUploadAgent(string argumentsFile)
        {
            string agent = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sosuploadagent.exe");
            File.Move(agent, agent + ".built");
            File.WriteAllText(agent, "#!/bin/sh\necho \"$@\" > '" + argumentsFile + "'\n");
            Process.Start("chmod", "+x \"" + agent + "\"").WaitForExit();
            return agent;
        }

        // 003: ClientApi.dll, loaded by file and created by type name as the installer's InitAccount
        // action loads it, signs in to the account (a wrong password is refused with its result
        // code) and starts its online backup through the upload agent, which it looks for in the
        // install folder (a fixed Windows path while Design.Mode holds): the start reports it missing.
        [Fact]
        public void ClientApiLoadedAsTheInstallerLoadsItSignsInAndStartsAnOnlineBackup()
        {
            string folder = Path.Combine(Path.GetTempPath(), "clientapi-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder, 8780))
            {
                standIn.Start();
                standIn.CreateAccount("apiuser", "secret1", "Api", "api@example.test", false, false);
                // The program folder is a fixed install path while Design.Mode holds (as in tests):
                // the edition is loaded from the output folder.
                var loader = new BuildLoader();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, AppDomain.CurrentDomain.BaseDirectory);
                Global.BuildLoader = loader;
                var api = Activator.CreateInstance(Assembly.LoadFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientApi.dll"))
                                                           .GetType("DorbeVex.Api.Online.Backup.OnlineBackupApi"));
                Func<string, object[], string> call = (name, args) => api.GetType().GetMethod(name).Invoke(api, args).ToString();

                Assert.Equal("UserNotAuthenticated", call("RunOnlineBackup", new object[0]));
                Assert.Equal("WrongLoginOrPassword", call("Login", new object[] { "apiuser", "wrong" }));
                Assert.Equal("Success", call("Login", new object[] { "apiuser", "secret1" }));
                Assert.Equal("apiuser", Global.Account.Login);
                Assert.Equal("VALSAFENUploadagentNotFound", call("RunOnlineBackup", new object[0]));
            }
        }

        // 033: live protect, started as its scheduled task starts it (user name and one more
        // argument), watches the user's live-protected folder; a file changed there is handed to
        // the upload agent as a live-protect backup once the changes have settled.
        [Fact]
        public void LiveProtectStartsABackupWhenAFileInAWatchedFolderChanges()
        {
            string home = Path.Combine(Path.GetTempPath(), "liveprotect-" + Guid.NewGuid().ToString("N"));
            string data = Path.Combine(home, ".local", "share", "VALSAFEN");
            string watched = Path.Combine(home, "docs");
            Directory.CreateDirectory(watched);
            File.WriteAllText(Path.Combine(watched, "a.txt"), "one");
            string started = Path.Combine(home, "agent-args.txt");
            string agent = PlaceUploadAgent(started);
            try
            {
                // A first start sets up the device's database.
                var first = StartProgram(home, "EvriTro.exe", "lpuser task");
                Assert.True(WaitFor(() => File.Exists(Path.Combine(data, "ValleLin.db")), 60));
                Thread.Sleep(2000);
                Stop(first);
                using (var connection = new SQLiteConnection("Data Source=" + Path.Combine(data, "ValleLin.db")))
                using (var command = new SQLiteCommand("INSERT INTO backupset (username, entryPath, entrySize, backupOptions, isExcluded) VALUES (@user, @path, 0, @options, 0)", connection))
                {
                    command.Parameters.AddWithValue("@user", "lpuser");
                    command.Parameters.AddWithValue("@path", watched);
                    command.Parameters.AddWithValue("@options", (int)(BackupOption.IsOnlineBackup | BackupOption.IsLiveProtect | BackupOption.IsFolder));
                    connection.Open();
                    command.ExecuteNonQuery();
                }

                var run = StartProgram(home, "EvriTro.exe", "lpuser task");
                try
                {
                    Thread.Sleep(8000);
                    Assert.False(File.Exists(started));
                    File.WriteAllText(Path.Combine(watched, "a.txt"), "two");
                    Assert.True(WaitFor(() => File.Exists(started), 40));
                    Assert.Equal("backupnow lpuser liveprotect", File.ReadAllText(started).Trim());
                }
                finally
                {
                    Stop(run);
                }
            }
            finally
            {
                File.Delete(agent);
                File.Move(agent + ".built", agent);
            }
        }

        // 033: the tray text keeps the live-protect name whole and cuts only the application name,
        // with an ellipsis, to the tray's 64 characters.
        [Fact]
        public void LiveProtectTrayTextCutsOnlyTheApplicationName()
        {
            Assert.Equal("Backup Live Protect", EvriTro.LiveProtectApplicationContext.GetTrayIconText("Backup", "Live Protect"));

            string text = EvriTro.LiveProtectApplicationContext.GetTrayIconText(new string('a', 70), "Live Protect");
            Assert.Equal(63, text.Length);
            Assert.EndsWith("\u2026 Live Protect", text);
        }
    }
}
