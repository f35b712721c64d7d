using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    public class SmallProgramsJobsTests
    {
        private static Process StartProgram(string home, string exe, string arguments)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(TestPaths.Bin, exe) + "\" " + arguments)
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
        private static string PlaceUploadAgent(string argumentsFile, string folder = null)
        {
            string agent = Path.Combine(folder ?? TestPaths.Bin, "sosuploadagent.exe");
            File.Move(agent, agent + ".built");
            File.WriteAllText(agent, "#!/bin/sh\necho \"$@\" > '" + argumentsFile + "'\n");
            Process.Start("chmod", "+x \"" + agent + "\"").WaitForExit();
            return agent;
        }

        // 003: ClientApi.dll, loaded by file and created by type name as the installer's InitAccount
        // action loads it in a process of its own (here a domain of its own, where nothing has left
        // design mode yet): it finds the edition build beside it, signs in to the account (an empty
        // user and a wrong password are refused with their result codes) and starts its online
        // backup through the upload agent of the install folder, started for that account.
        [Fact]
        public void ClientApiLoadedAsTheInstallerLoadsItSignsInAndStartsAnOnlineBackup()
        {
            string folder = Path.Combine(Path.GetTempPath(), "clientapi-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder, 8780))
            {
                standIn.Start();
                standIn.CreateAccount("apiuser", "secret1", "Api", "api@example.test", false, false);
                var installer = AppDomain.CreateDomain("installer", null, AppDomain.CurrentDomain.SetupInformation);
                var api = (ClientApiCaller)installer.CreateInstanceAndUnwrap(typeof(ClientApiCaller).Assembly.FullName, typeof(ClientApiCaller).FullName);

                Assert.Equal("UserNotAuthenticated", api.Call("RunOnlineBackup"));
                Assert.Equal("InvalidInputParameters", api.Call("Login", "", "secret1"));
                Assert.Equal("WrongLoginOrPassword", api.Call("Login", "apiuser", "wrong"));
                Assert.Equal("Success", api.Call("Login", "apiuser", "secret1"));
                // A profile template that cannot be resolved (here no USERPROFILE is set) fails the
                // request although the other folder exists.
                Assert.Equal("FileOrFolderDoesNotExistOrAccessDenied",
                             api.Call("ProtectFilesOrFolders", new string[0], new[] { Path.GetTempPath(), "%Desktop%" }, null, null));
                string started = Path.Combine(folder, "agent-args.txt");
                // The installer's domain takes the client library, and so the install folder, from the tests' folder.
                string agent = PlaceUploadAgent(started, AppDomain.CurrentDomain.BaseDirectory);
                try
                {
                    Assert.Equal("Success", api.Call("RunOnlineBackup"));
                    Assert.True(WaitFor(() => File.Exists(started), 20));
                    Assert.StartsWith("backupnow apiuser", File.ReadAllText(started).Trim());
                }
                finally
                {
                    File.Delete(agent);
                    File.Move(agent + ".built", agent);
                }
            }
        }

        public class ClientApiCaller : MarshalByRefObject
        {
            private readonly object _api = Activator.CreateInstance(Assembly.LoadFile(Path.Combine(TestPaths.Bin, "ClientApi.dll"))
                                                                            .GetType("DorbeVex.Api.Online.Backup.OnlineBackupApi"));

            public string Call(string name, params object[] args) => _api.GetType().GetMethod(name).Invoke(_api, args).ToString();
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

        // The live-protect set (what 033 watches and the agent's liveprotect run backs up) is the
        // live-protected folder with the choices stored inside it, an excluded subfolder included;
        // a folder beside it whose name begins the same is not part of it.
        [Fact]
        public void LiveProtectSetHoldsOnlyWhatIsInsideItsFolder()
        {
            Bootstrapper.SetupDatabase();
            string login = "lp" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string docs = Path.Combine(Path.GetTempPath(), login, "docs");
            new BackupsetRepository().Insert(login, new[]
            {
                new BackupsetRepositoryItem(docs, BackupOption.IsOnlineBackup | BackupOption.IsLiveProtect | BackupOption.IsFolder, 0, false),
                new BackupsetRepositoryItem(Path.Combine(docs, "tmp"), BackupOption.IsOnlineBackup | BackupOption.IsFolder, 0, true),
                new BackupsetRepositoryItem(docs + "2", BackupOption.IsOnlineBackup | BackupOption.IsFolder, 0, false)
            });

            var units = new BackupsetRepository().LoadUnits(login, BackupOption.IsLiveProtect, out var fileset);

            Assert.Equal(new[] { docs }, units.Select(u => u.Path()).ToArray());
            Assert.True(fileset.Excludes(Path.Combine(docs, "tmp", "a.txt")));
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
