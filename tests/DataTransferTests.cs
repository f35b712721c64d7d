using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;
using StorageType = VALSAFEN.Contracts.Pelnotia.UserAccount.StorageType;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// The data transfer program (007 over 055's TransferManager), run from its exe against the
    /// server stand-in.
    /// </summary>
    public class DataTransferTests
    {
        private static string RunTransfer(string home, string serverUrl, params string[] args)
        {
            // The program's config points the server addresses at the stand-in's port.
            string exe = LinkedProgram(Path.Combine(home, "app"), "ObraLio.DataTransfer.App.exe", config => config.Replace("http://127.0.0.1:8780", serverUrl));
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args))
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            start.EnvironmentVariables["HOME"] = home;
            // The stand-in's TLS certificate is trusted in this user's Mono store.
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var run = Process.Start(start);
            // The program waits for Enter before it ends.
            run.StandardInput.WriteLine();
            run.StandardInput.Close();
            var error = run.StandardError.ReadToEndAsync();
            string output = run.StandardOutput.ReadToEnd() + error.Result;
            Assert.True(run.WaitForExit(180000), output);
            return output;
        }

        // A folder of links to the build output in which the program runs with its config edited.
        internal static string LinkedProgram(string app, string program, Func<string, string> editConfig)
        {
            Process.Start(new ProcessStartInfo("cp", "-rs \"" + Path.Combine(TestPaths.Bin, ".") + "\" \"" + app + "\"") { UseShellExecute = false }).WaitForExit();
            string exe = Path.Combine(app, program);
            string text = editConfig(File.ReadAllText(exe + ".config"));
            File.Delete(exe + ".config");
            File.WriteAllText(exe + ".config", text);
            // Mono takes the config beside the exe's own file, so the exe is a copy.
            File.Delete(exe);
            File.Copy(Path.Combine(TestPaths.Bin, program), exe);
            return exe;
        }

        private static string NewHome()
        {
            string home = Path.Combine(Path.GetTempPath(), "transfer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, ".local", "share", "VALSAFEN"));
            return home;
        }

        // Wrong arguments print the usage; a destination that is the source, in whatever case,
        // is refused before anything signs in.
        [Fact]
        public void TransferRefusesWrongArgumentsAndEqualAccounts()
        {
            string home = NewHome();
            Assert.Contains("Usage: sourceUsername sourcePassword destinationUsername destinationPassword", RunTransfer(home, "http://127.0.0.1:1", "sara", "secret1"));
            string output = RunTransfer(home, "http://127.0.0.1:1", "Sara", "secret1", "sara", "secret2");
            Assert.Contains("Source account cannot be equal to destination account", output);
            Assert.DoesNotContain("Authenticating", output);
        }

        // The source account's backed-up file (zipped, then encrypted with its key, as a backup
        // leaves it) is downloaded, decrypted, unzipped and backed up into the destination account,
        // whose files on the server then list it and give back the file's own bytes.
        [Fact]
        public void TransferCopiesTheSourceAccountsFilesIntoTheDestinationAccount()
        {
            string home = NewHome();
            using (var standIn = new StandIn(Path.Combine(home, "server")))
            {
                standIn.Start();
                string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
                string source = "sara" + suffix, destination = "dora" + suffix;
                standIn.CreateAccount(source, "secret1", "Sara", "sara@example.test", false, false);
                standIn.CreateAccount(destination, "secret2", "Dora", "dora@example.test", false, false);
                // The destination stores into a GCP bucket, which the stand-in serves.
                standIn.Store.Change(d => d.Accounts.Single(a => a.UserName == destination).StorageType = (int)StorageType.GCP);
                byte[] content = new byte[5000];
                new Random(3).NextBytes(content);
                standIn.AddVersion(source, "PC1", "docs", "a.txt", content.Length, new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc), "h1", "blob1");
                string plainFile = Path.Combine(home, "a.txt");
                File.WriteAllBytes(plainFile, content);
                new RealTimeZipArchiver().CompressFile(plainFile, plainFile + ".zip");
                // The account key is what the server hands the client.
                using (var encryptor = Cryptor.NewAes256().GetEncryptor(standIn.Store.Find(source).EncryptionKey.ToSecureString()))
                using (var blob = new CryptoStream(File.Create(standIn.Store.BlobPath("blob1")), encryptor, CryptoStreamMode.Write))
                {
                    byte[] zip = File.ReadAllBytes(plainFile + ".zip");
                    blob.Write(zip, 0, zip.Length);
                }

                string output = RunTransfer(home, standIn.BaseUrl, source, "secret1", destination, "secret2");

                var copied = standIn.Store.Read(d => d.Files.Where(f => f.UserName == destination).ToArray());
                Assert.True(copied.Length == 1, output);
                // The copy keeps its folder (the recovery tree's path in this machine's form).
                Assert.Equal(new[] { "docs", "a.txt" }, new[] { copied[0].FolderPath, copied[0].FileName });
                // Restored from the destination (decrypted with its key, unzipped), the file gives its own bytes back.
                string restored = Path.Combine(home, "restored");
                using (var decryptor = Cryptor.NewAes256().GetDecryptor(standIn.Store.Find(destination).EncryptionKey.ToSecureString()))
                using (var blob = new CryptoStream(File.OpenRead(standIn.Store.BlobPath(copied[0].Versions.Single().ServerFileName)), decryptor, CryptoStreamMode.Read))
                {
                    new RealTimeZipArchiver().ExtractFromStream(blob, restored);
                }
                Assert.Equal(content, File.ReadAllBytes(Directory.GetFiles(restored).Single()));
            }
        }
    }
}
