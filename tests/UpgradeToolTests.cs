using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using DorbeVex.Features.Upgrade;
using DorbeVex.Features.Upgrade.CommandLine;
using DorbeVex.Features.Upgrade.UpgradeScripts;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// 052's Upgrade.exe: an upgrade run on an older storage database, the script order and the
    /// command-line rules.
    /// </summary>
    public class UpgradeToolTests
    {
        [Fact]
        public void UpgradeRun_BringsAnOlderStorageDatabaseUp()
        {
            // The scripts find Storage.db in the common application data folder under the product
            // name that the installed client's config names.
            string product = "UpgradeToolTest_" + Guid.NewGuid().ToString("N");
            string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), product);
            string appDir = Path.Combine(Path.GetTempPath(), product);
            Directory.CreateDirectory(dataFolder);
            Directory.CreateDirectory(appDir);
            try
            {
                File.WriteAllText(Path.Combine(appDir, "ValleLin.exe.config"),
                    "<configuration><appSettings><add key=\"ProductName\" value=\"" + product + "\" /></appSettings></configuration>");
                string json = Path.Combine(dataFolder, "old.json");
                File.WriteAllText(json, "{}");
                string db = Path.Combine(dataFolder, "Storage.db");
                Sql(db, "CREATE TABLE DbVersion (Version TEXT, UpgradeInProgress INTEGER)");
                Sql(db, "INSERT INTO DbVersion VALUES ('6.1.1', 0)");
                Sql(db, "CREATE TABLE PendingDatabaseModifications (Id INTEGER, JsonFilePath TEXT, TableToModify TEXT, Modification TEXT)");
                Sql(db, "CREATE TABLE JsonFiles (Id INTEGER PRIMARY KEY, FileSize TEXT, ContentHash TEXT)");
                Sql(db, "INSERT INTO JsonFiles VALUES (7, '120', 'abc')");
                Sql(db, "INSERT INTO PendingDatabaseModifications VALUES (7, @path, 'JsonFiles', 'Delete')", json);

                int exitCode = Program.Main(new[] { "/AppDir:" + appDir, "/Version:6.1.1" });

                // 8.1.4 empties the pending JSON row and deletes its file; 8.4.0's statements are
                // hidden strings and fail, so the recorded version is the last script's.
                Assert.Equal(0, exitCode);
                Assert.False(File.Exists(json));
                Assert.Equal("0", Scalar(db, "SELECT FileSize FROM JsonFiles WHERE Id = 7"));
                Assert.Equal("8.4.0", Scalar(db, "SELECT Version FROM DbVersion"));
            }
            finally
            {
                Directory.Delete(dataFolder, true);
                Directory.Delete(appDir, true);
            }
        }

        [Fact]
        public void Scripts_AreOrderedByVersion_AndOlderOnesAreSkipped()
        {
            var cmdLine = UpgradeCommandLine.Parse(new[] { "/AppDir:/nowhere", "/Version:5.10" });
            var version = typeof(UpgradeScript).GetProperty("Version", BindingFlags.Instance | BindingFlags.NonPublic);
            var canRun = typeof(UpgradeScript).GetMethod("CanRun", BindingFlags.Instance | BindingFlags.NonPublic);

            var scripts = Program.Scripts(cmdLine);
            var versions = scripts.Select(s => (Version)version.GetValue(s)).ToArray();

            Assert.Equal(versions.OrderBy(v => v), versions);
            Assert.True(Array.IndexOf(versions, new Version(5, 9)) < Array.IndexOf(versions, new Version(5, 10)));
            // A script runs when the installed version is at or below its own.
            Assert.Equal(versions.Select(v => v >= new Version(5, 10)), scripts.Select(s => (bool)canRun.Invoke(s, null)));
        }

        [Fact]
        public void CommandLine_MapsNamedValues()
        {
            var cmdLine = UpgradeCommandLine.Parse(new[] { "-version=6.2", "/APPDIR:C:\\App", "/ProductName:Old" });

            Assert.Equal(new Version(6, 2), cmdLine.Version);
            Assert.Equal("C:\\App", cmdLine.AppDir);
            Assert.Equal("Old", cmdLine.ProductName);
        }

        [Theory]
        [InlineData("Missing mandatory command line parameter(s): Version.", "/AppDir:x")]
        [InlineData("Unknown command line parameter 'Foo'.", "/AppDir:x", "/Version:1.0", "/Foo:1")]
        [InlineData("The value 'new' of the command line parameter 'Version' is not a valid Version.", "/AppDir:x", "/Version:new")]
        public void CommandLine_RefusesBadArguments_AndMainShowsUsage(string message, params string[] args)
        {
            Assert.Equal(message, Assert.Throws<CommandLineException>(() => UpgradeCommandLine.Parse(args)).Message);

            var error = new StringWriter();
            var previous = Console.Error;
            Console.SetError(error);
            try
            {
                Assert.Equal(1, Program.Main(args));
            }
            finally
            {
                Console.SetError(previous);
            }
            Assert.Contains("Usage: Upgrade.exe /AppDir:", error.ToString());
        }

        private static void Sql(string db, string sql, string path = null)
        {
            using (var connection = new SQLiteConnection("Data Source=" + db))
            using (var command = new SQLiteCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@path", path);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        private static string Scalar(string db, string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + db))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                return Convert.ToString(command.ExecuteScalar());
            }
        }
    }
}
