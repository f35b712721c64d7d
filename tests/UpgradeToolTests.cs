using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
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
            InInstall((appDir, dataFolder, db) =>
            {
                string json = Path.Combine(dataFolder, "old.json");
                File.WriteAllText(json, "{}");
                Sql(db, "INSERT INTO JsonFiles VALUES (7, '120', 'abc')");
                Sql(db, "INSERT INTO PendingDatabaseModifications VALUES (7, @path, 'JsonFiles', 'Delete')", json);

                int exitCode = Program.Main(new[] { "/AppDir:" + appDir, "/Version:6.1.1" });

                // 8.1.4 empties the pending JSON row and deletes its file; 8.4.0's statements are
                // hidden strings and fail, so the recorded version is the last script's.
                Assert.Equal(0, exitCode);
                Assert.False(File.Exists(json));
                Assert.Equal("0", Scalar(db, "SELECT FileSize FROM JsonFiles WHERE Id = 7"));
                Assert.Equal("8.4.0", Scalar(db, "SELECT Version FROM DbVersion"));
            }, "6.1.1");
        }

        [Fact]
        public void UpgradeFrom610_FillsTheAgentColumnAndResetsTheClientInfo()
        {
            InInstall((appDir, dataFolder, db) =>
            {
                Sql(db, "CREATE TABLE UpgradeRuleTable (Id INTEGER)");
                Sql(db, "INSERT INTO UpgradeRuleTable VALUES (1)");
                Sql(db, "CREATE TABLE ClientInfo (IdClient TEXT, LastServerListCheck TEXT)");
                Sql(db, "INSERT INTO ClientInfo VALUES ('old', '2020-05-05')");

                Assert.Equal(0, Program.Main(new[] { "/AppDir:" + appDir, "/Version:6.1.0" }));

                Assert.Equal(Environment.MachineName, Scalar(db, "SELECT IdAgent FROM UpgradeRuleTable"));
                Assert.Equal(Environment.MachineName + "|2017-01-01 00:00:00.000", Scalar(db, "SELECT IdClient || '|' || LastServerListCheck FROM ClientInfo"));
                Assert.Equal("8.4.0", Scalar(db, "SELECT Version FROM DbVersion"));
            }, "6.1.0");
        }

        // 5.10 rebuilds the set tables around set names: the image-stream set's newest policy
        // moves to Imagestream_Policy_Table under the set's name, and that set is deleted.
        [Fact]
        public void UpgradeFrom59_MovesTheImageStreamPolicyAndDeletesItsSet()
        {
            InInstall((appDir, dataFolder, db) =>
            {
                Sql(db, @"CREATE TABLE backup_set_instance (Pkey INTEGER, Uuid INTEGER, Name TEXT, Set_ID TEXT, Backup_Option INTEGER, Status INTEGER, Schduler_Type INTEGER, Imagestream_Container_ID INTEGER);
                    INSERT INTO backup_set_instance VALUES (3, 11, 'Files', 'F', 0, 1, 2, 0), (4, 12, 'Image', 'I', 8, 1, 2, 5);
                    CREATE TABLE imagestream_policy (Pkey INTEGER, Backup_Set_Instance_Pkey INTEGER, Policy TEXT, Policy_Type INTEGER, Schedule_Policy_Type INTEGER, Schedule_Policy_GUID TEXT, Schedule_Policy_Name TEXT, Yearly_Reset_Day_Of_Year INTEGER, Recreate_Container_Daily INTEGER);
                    INSERT INTO imagestream_policy VALUES (4, 12, '/old', 1, 0, 'g', 'n', 1, 0), (9, 12, '/new', 1, 0, 'g', 'n', 1, 0);
                    CREATE TABLE Imagestream_Policy_Table (UUID TEXT, BackupSetInstanceId TEXT, ImagestreamPath TEXT, PolicyType INTEGER, SimpleYearResetDayOfYear INTEGER);
                    CREATE TABLE Available_Set (Pkey INTEGER); CREATE TABLE Cached_Data (Pkey INTEGER); CREATE TABLE File_Exclusion_Pattern (Pkey INTEGER);
                    CREATE TABLE Retention_Policies (Pkey INTEGER); CREATE TABLE Backup_Location_Info (Pkey INTEGER, Passphrase TEXT, RepositoryType INTEGER);
                    CREATE TABLE Repository_Params (Backup_Location_Info_Pkey INTEGER, Parameter TEXT, Value TEXT); CREATE TABLE Backup_Selection (Path TEXT);
                    CREATE TABLE UpgradeRuleTable (Id INTEGER); CREATE TABLE ClientInfo (IdClient TEXT, LastServerListCheck TEXT)");

                Assert.Equal(0, Program.Main(new[] { "/AppDir:" + appDir, "/Version:5.10" }));

                Assert.Equal("Image|/new", Scalar(db, "SELECT BackupSetInstanceId || '|' || ImagestreamPath FROM Imagestream_Policy_Table"));
                Assert.Equal("Files", Scalar(db, "SELECT group_concat(Name) FROM backup_set_instance"));
            }, "5.9");
        }

        // 6.2.0 replaces the IdClient GUID of ClientInfo.xml with its machine-protected form.
        [Fact]
        public void UpgradeFrom620_ProtectsTheClientId()
        {
            InInstall((appDir, dataFolder, db) =>
            {
                string id = Guid.NewGuid().ToString();
                string clientInfo = Path.Combine(dataFolder, "ClientInfo.xml");
                File.WriteAllText(clientInfo, "<ClientInfo><IdClient>" + id + "</IdClient></ClientInfo>");

                Assert.Equal(0, Program.Main(new[] { "/AppDir:" + appDir, "/Version:6.2.0" }));

                string stored = XDocument.Load(clientInfo).Root.Element("IdClient").Value;
                Assert.Equal(id, Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.LocalMachine)));
            }, "6.1.1");
        }

        // 5.1 copies the settings files from the data folder of the product named on the command
        // line into the data folder of the product installed now.
        [Fact]
        public void UpgradeFrom51_CopiesTheSettingsOfThePreviousProduct()
        {
            InInstall((appDir, dataFolder, db) =>
            {
                string oldFolder = dataFolder + "_old";
                Directory.CreateDirectory(oldFolder);
                try
                {
                    File.WriteAllText(Path.Combine(oldFolder, "AppData.DorbeVex.Config"), "<Config />");

                    new UpgradeScriptTo_5_1(UpgradeCommandLine.Parse(new[] { "/AppDir:" + appDir, "/Version:5.1", "/ProductName:" + Path.GetFileName(oldFolder) })).Run();

                    Assert.Equal("<Config />", File.ReadAllText(Path.Combine(dataFolder, "AppData.DorbeVex.Config")));
                }
                finally
                {
                    Directory.Delete(oldFolder, true);
                }
            }, "5.1");
        }

        // 5.2 adds FilterType and FilterMethod to Backup_Selection and fills them for every row
        // from its Type and Matching_Type.
        [Fact]
        public void UpgradeFrom51_FillsTheFilterColumnsOfEverySelection()
        {
            InInstall((appDir, dataFolder, db) =>
            {
                Sql(db, @"CREATE TABLE Backup_Selection (Pkey INTEGER, Name TEXT, Type INTEGER, Matching_Type INTEGER, Path TEXT, Selected INTEGER);
                    INSERT INTO Backup_Selection VALUES (1, 'a', 1, 1, '/a', 1), (2, 'b', 0, 2, '/b', 0);
                    CREATE TABLE Backup_Options (Pkey INTEGER);
                    CREATE TABLE imagestream_policy (Pkey INTEGER, Retention_Action INTEGER, Retention_Modifier INTEGER, Retention_Unit INTEGER, Backup_Set_Instance_Pkey INTEGER)");

                new UpgradeScriptTo_5_2(UpgradeCommandLine.Parse(new[] { "/AppDir:" + appDir, "/Version:5.2" })).Run();

                Assert.Equal("1|1,0|2", Scalar(db, "SELECT group_concat(FilterType || '|' || FilterMethod) FROM (SELECT * FROM Backup_Selection ORDER BY Pkey)"));
            }, "5.1.9");
        }

        // 5.2.2 keys an unchanged file of SVFile in SvHashes by the hash of its path.
        [Fact]
        public void UpgradeFrom521_HashesTheUnchangedFilesOfSVFile()
        {
            InInstall((appDir, dataFolder, db) =>
            {
                string file = Path.Combine(dataFolder, "a.txt");
                File.WriteAllText(file, "a");
                Sql(db, "CREATE TABLE SVFile (SourceVersion TEXT, SourcePath TEXT, SourceTimeStamp DATETIME)");
                Sql(db, "INSERT INTO SVFile VALUES ('1', @path, '2100-01-01 00:00:00')", file);

                new UpgradeScriptTo_5_2_2(UpgradeCommandLine.Parse(new[] { "/AppDir:" + appDir, "/Version:5.2.2" })).Run();

                Assert.Equal(file, Scalar(db, "SELECT Path FROM SvHashes"));

                // 5.2.3, next in the same upgrade, keys the row again by the hash of the Path it holds.
                new UpgradeScriptTo_5_2_3(UpgradeCommandLine.Parse(new[] { "/AppDir:" + appDir, "/Version:5.2.3" })).Run();
            }, "5.2.1");
        }

        // 5.2.2 writes the marker of each hashed file into the data folder, not beside the file.
        [Fact]
        public void UpgradeFrom521_WritesTheHashedMarkersIntoTheDataFolder()
        {
            InInstall((appDir, dataFolder, db) =>
            {
                string userFolder = dataFolder + "_files";
                Directory.CreateDirectory(userFolder);
                try
                {
                    string file = Path.Combine(userFolder, "a.txt");
                    File.WriteAllText(file, "a");
                    Sql(db, "CREATE TABLE SVFile (SourceVersion TEXT, SourcePath TEXT, SourceTimeStamp DATETIME)");
                    Sql(db, "INSERT INTO SVFile VALUES ('1', @path, '2100-01-01 00:00:00')", file);

                    new UpgradeScriptTo_5_2_2(UpgradeCommandLine.Parse(new[] { "/AppDir:" + appDir, "/Version:5.2.2" })).Run();

                    Assert.Equal(new[] { "a.txt" }, Directory.GetFiles(userFolder).Select(Path.GetFileName));
                    Assert.Single(Directory.GetFiles(dataFolder, "*.hashed"));
                }
                finally
                {
                    Directory.Delete(userFolder, true);
                }
            }, "5.2.1");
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

        // An installed client (its config naming a new product) and a storage database at the
        // given version, with the tables the later scripts read: the scripts find Storage.db in the
        // common application data folder under the product name that the client's config names.
        private static void InInstall(Action<string, string, string> run, string dbVersion)
        {
            string product = "UpgradeToolTest_" + Guid.NewGuid().ToString("N");
            string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), product);
            string appDir = Path.Combine(Path.GetTempPath(), product);
            Directory.CreateDirectory(dataFolder);
            Directory.CreateDirectory(appDir);
            try
            {
                File.WriteAllText(Path.Combine(appDir, "ValleLin.exe.config"),
                    "<configuration><appSettings><add key=\"ProductName\" value=\"" + product + "\" /></appSettings></configuration>");
                string db = Path.Combine(dataFolder, "Storage.db");
                Sql(db, "CREATE TABLE DbVersion (Version TEXT, UpgradeInProgress INTEGER)");
                Sql(db, "INSERT INTO DbVersion VALUES ('" + dbVersion + "', 0)");
                Sql(db, "CREATE TABLE PendingDatabaseModifications (Id INTEGER, JsonFilePath TEXT, TableToModify TEXT, Modification TEXT)");
                Sql(db, "CREATE TABLE JsonFiles (Id INTEGER PRIMARY KEY, FileSize TEXT, ContentHash TEXT)");
                run(appDir, dataFolder, db);
            }
            finally
            {
                Directory.Delete(dataFolder, true);
                Directory.Delete(appDir, true);
            }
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
