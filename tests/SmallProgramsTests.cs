using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using DorbeVex.Client.Library;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    public class SmallProgramsTests
    {
        private static string RunProgram(string exe, string home)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(TestPaths.Bin, exe) + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            start.EnvironmentVariables["HOME"] = home;
            var run = Process.Start(start);
            var error = run.StandardError.ReadToEndAsync();
            string output = run.StandardOutput.ReadToEnd() + error.Result;
            Assert.True(run.WaitForExit(120000), output);
            Assert.True(run.ExitCode == 0, "exit " + run.ExitCode + ": " + output);
            return output;
        }

        // 026: the account creator reads its settings file, creates the account of the Windows user
        // from the templates with the entity's generation token, and signs it in; a token the
        // server does not know creates nothing.
        [Fact]
        public void AccountCreatorCreatesAccountFromSettingsFile()
        {
            string home = Path.Combine(Path.GetTempPath(), "acctcreator-" + Guid.NewGuid().ToString("N"));
            string data = Path.Combine(home, ".local", "share", "VALSAFEN");
            Directory.CreateDirectory(data);
            string user = Environment.UserName.ToLowerInvariant() + ".backup";
            using (var standIn = new StandIn(Path.Combine(home, "server"), 8780))
            {
                standIn.Start();
                standIn.AddGenerationToken("gen-token-7", 7);

                WriteSettings(data, "wrong-token");
                RunProgram("AccountCreatorRunner.exe", home);
                Assert.Null(standIn.Store.Find(user));

                WriteSettings(data, "gen-token-7");
                string output = RunProgram("AccountCreatorRunner.exe", home);
                var account = standIn.Store.Find(user);
                Assert.True(account != null, output);
                Assert.Equal(Environment.UserName.ToLowerInvariant() + "@example.test", account.Email);
            }
        }

        // 056: the messaging program starts under Xvfb, asks the messaging service whether the last
        // signed-in user may receive messages and, allowed, stays up waiting for its two-hourly check.
        [Fact]
        public void MessagingProgramStartsAndChecksTheUserWithTheService()
        {
            string home = Path.Combine(Path.GetTempPath(), "messaging-" + Guid.NewGuid().ToString("N"));
            string data = Path.Combine(home, ".local", "share", "VALSAFEN");
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "config.xml"),
                "<Config><Logins><string>msguser</string></Logins><LastLogin>msguser</LastLogin></Config>");
            using (var standIn = new StandIn(Path.Combine(home, "server"), 8780))
            {
                standIn.Start();
                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(TestPaths.Bin, "SMessaging.exe") + "\"")
                { UseShellExecute = false };
                start.EnvironmentVariables["HOME"] = home;
                var run = Process.Start(start);
                try
                {
                    bool asked = false;
                    for (int i = 0; i < 120 && !asked && !run.HasExited; i++)
                    {
                        Thread.Sleep(500);
                        asked = standIn.Store.Read(d => d.Records.Exists(r => r.Kind == "IsMessagingEnabled" && r.UserName == "msguser"));
                    }
                    Assert.True(asked);
                    Thread.Sleep(1000);
                    Assert.False(run.HasExited);
                }
                finally
                {
                    if (!run.HasExited)
                        run.Kill();
                }
            }
        }

        // 049: the update notifier signs in the device's account, asks the server for the account's update
        // channel, has Updater.exe check it, and reports to central management that a newer version is
        // there (then it offers the download, and is stopped here).
        [Fact]
        public void UpdateNotifierReportsANewerVersionToCentralManagement()
        {
            string home = Path.Combine(Path.GetTempPath(), "notifier-" + Guid.NewGuid().ToString("N"));
            string data = Path.Combine(home, ".local", "share", "VALSAFEN");
            Directory.CreateDirectory(data);
            using (var standIn = new StandIn(Path.Combine(home, "server"), 8780))
            {
                standIn.Start();
                standIn.CreateAccount("upd", "secret1", "Upd", "upd@example.test", false, false);
                // A first run finds no account and sets up the device's database; the account is then saved
                // there as the client keeps it (password in the protection form of ProtectString).
                RunProgram("SUpdateNotifier.exe", home);
                using (var connection = new SQLiteConnection("Data Source=" + Path.Combine(data, "ValleLin.db")))
                using (var command = new SQLiteCommand("INSERT INTO tbl_config (tUserName, tPassword) VALUES (@user, @password)", connection))
                {
                    command.Parameters.AddWithValue("@user", "upd");
                    command.Parameters.AddWithValue("@password", new WindowsStringProtection(DataProtectionScope.LocalMachine).Protect("secret1"));
                    connection.Open();
                    command.ExecuteNonQuery();
                }
                File.WriteAllText(standIn.Store.BlobPath("PCClientGeneric.xml"),
                    "<?xml version=\"1.0\"?><UpdateChannelDescription xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Descriptions>"
                    + "<VersionDescription ProductVersion=\"2.0.0.0\" BuildType=\"Generic\"><UpdateUrl>pkg.exe</UpdateUrl>"
                    + "<UpdateLogic xsi:type=\"UpdateLogicRunEXE\"><CheckSignature>true</CheckSignature></UpdateLogic></VersionDescription>"
                    + "</Descriptions></UpdateChannelDescription>");

                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(TestPaths.Bin, "SUpdateNotifier.exe") + "\"")
                { UseShellExecute = false };
                start.EnvironmentVariables["HOME"] = home;
                var run = Process.Start(start);
                try
                {
                    string reported = null;
                    for (int i = 0; i < 240 && reported == null && !run.HasExited; i++)
                    {
                        Thread.Sleep(500);
                        reported = standIn.Store.Read(d => d.Records.Find(r => r.Kind == "ClientUpdateEvent" && r.UserName == "upd")?.Text);
                    }
                    Assert.NotNull(reported);
                    Assert.StartsWith("UpdateAvailable", reported);
                    Assert.Contains("2.0.0.0", reported);
                }
                finally
                {
                    if (!run.HasExited)
                        run.Kill();
                }
            }
        }

        // 041: CleanUp signs in each stored account and, for a private-storage account, deletes the
        // files the server lists through their URLs and confirms them, so none is listed again; a
        // file whose delete keeps failing (its stored copy is gone) stays listed, and the ones deleted
        // before it are still confirmed; it ends with exit 0 (its instance mutex released by the
        // thread that holds it).
        [Fact]
        public void CleanUpDeletesPrivateStorageFilesOfStoredAccounts()
        {
            string home = Path.Combine(Path.GetTempPath(), "cleanup-" + Guid.NewGuid().ToString("N"));
            string data = Path.Combine(home, ".local", "share", "VALSAFEN");
            Directory.CreateDirectory(data);
            using (var standIn = new StandIn(Path.Combine(home, "server"), 8780))
            {
                standIn.Start();
                standIn.CreateAccount("cln", "secret1", "Cln", "cln@example.test", false, false);
                standIn.Store.Change(d =>
                {
                    d.Accounts.Find(a => a.UserName == "cln").StorageType = 2;
                    d.Files.Add(new StoredFile { FileId = d.NextId++, UserName = "cln", SystemName = "PC", FolderPath = @"C:\docs", FileName = "old.txt", Deleted = true,
                        Versions = { new StoredVersion { VersionId = d.NextId++, ServerFileName = "cln-old" } } });
                    d.Files.Add(new StoredFile { FileId = d.NextId++, UserName = "cln", SystemName = "PC", FolderPath = @"C:\docs", FileName = "gone.txt", Deleted = true,
                        Versions = { new StoredVersion { VersionId = d.NextId++, ServerFileName = "cln-gone" } } });
                    return 0;
                });
                File.WriteAllText(standIn.Store.BlobPath("cln-old"), "old");
                // The program runs under its own HOME: it trusts the stand-in's test certificate as this user does.
                string trust = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
                string ownTrust = Path.Combine(home, ".config", ".mono", "new-certs", "Trust");
                Directory.CreateDirectory(ownTrust);
                foreach (string cert in Directory.GetFiles(trust))
                    File.Copy(cert, Path.Combine(ownTrust, Path.GetFileName(cert)));
                // A first run finds no account and sets up the device's database.
                RunProgram("VALSAFEN.CleanUp.exe", home);
                using (var connection = new SQLiteConnection("Data Source=" + Path.Combine(data, "ValleLin.db")))
                using (var command = new SQLiteCommand("INSERT INTO tbl_config (tUserName, tPassword) VALUES (@user, @password)", connection))
                {
                    command.Parameters.AddWithValue("@user", "cln");
                    command.Parameters.AddWithValue("@password", new WindowsStringProtection(DataProtectionScope.LocalMachine).Protect("secret1"));
                    connection.Open();
                    command.ExecuteNonQuery();
                }

                string output = RunProgram("VALSAFEN.CleanUp.exe", home);
                Assert.False(File.Exists(standIn.Store.BlobPath("cln-old")), output);
                Assert.Empty(standIn.Store.Read(d => d.Files.Find(f => f.FileName == "old.txt").Versions));
                Assert.Single(standIn.Store.Read(d => d.Files.Find(f => f.FileName == "gone.txt").Versions));
            }
        }

        private static void WriteSettings(string folder, string token)
        {
            File.WriteAllText(Path.Combine(folder, "AccountCreatorRunnerSettings.xml"),
                "<AccountCreatorRunnerSettings><CreationEntityId>7</CreationEntityId>" +
                "<UsernameTemplate>{username}.backup</UsernameTemplate><EmailTemplate>{username}@example.test</EmailTemplate>" +
                "<GenerationToken>" + token + "</GenerationToken><SilentMode>1</SilentMode></AccountCreatorRunnerSettings>");
        }
    }
}
