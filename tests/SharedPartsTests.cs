using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DorbeVex.Common;
using Integration.QrCode;
using Operations;
using Operations.Logger;
using Operations.Settings;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Integration.SQLite.Win;
using Xunit;

namespace VALSAFEN.Tests
{
    public class SharedPartsTests
    {
        // 037: a text encoded into a QR module matrix that a reader decodes back to the same text.
        [Fact]
        public void QrCodeEncodesTextThatAReaderDecodes()
        {
            const string text = "https://backup.example.test/recovery-key/7F3A-19C2-55D0";
            bool[,] matrix = QrCodeEncoder.EncodeBytes(Encoding.UTF8.GetBytes(text));

            int size = matrix.GetLength(0);
            Assert.Equal(size, matrix.GetLength(1));
            Assert.Equal(0, (size - 17) % 4);
            var rows = Enumerable.Range(0, size).Select(y => Enumerable.Range(0, size).Select(x => matrix[y, x]).ToArray()).ToArray();
            var decoded = new ZXing.QrCode.Internal.Decoder().decode(rows, null);
            Assert.Equal(text, decoded.Text);
            Assert.Equal("M", decoded.ECLevel);
        }

        [Fact]
        public void QrCodeRefusesAPayloadBeyondItsLargestVersion()
        {
            Assert.Throws<ArgumentException>(() => QrCodeEncoder.EncodeBytes(new byte[4000]));
        }

        // 017: the error dialog shown for an exception chain, under Xvfb.
        [Fact]
        public void ExceptionFormShowsTheMessageChainAndTheType()
        {
            var error = new InvalidOperationException("Save failed", new UnauthorizedAccessException("Access denied"));
            using (var form = new ShowException(error))
            {
                form.Show();
                Application.DoEvents();
                var texts = AllControls(form).Select(c => c.Text).ToList();
                Assert.Contains("Save failed -> Access denied", texts);
                Assert.Contains(typeof(InvalidOperationException).ToString(), texts);
                Assert.Contains("OK", texts);
                form.Close();
            }
        }

        // 024/029/045: a program's start (Bootstrapper.SetupLogger) hands the log4net factory, configured by the
        // log4net.config beside the programs, to the shared log manager; a line logged through LogManager.GetLog
        // reaches that program's log file in the logs folder.
        [Fact]
        public void LineLoggedThroughTheLogManagerReachesTheProgramsLogFile()
        {
            Bootstrapper.SetupLogger();
            string text = "backup of " + Guid.NewGuid().ToString("N") + " started";
            LogManager.GetLog("Backup").Info(text);

            string logFile = Path.Combine(ApplicationSettings.LogsFolder, log4net.GlobalContext.Properties["AssemblyName"] + ".log");
            using (var reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains("INFO  Backup - " + text, reader.ReadToEnd());
            }
        }

        // 025: the SQLite factory creates a database file with its schema and version.
        [Fact]
        public void SqliteFactoryCreatesTheStatisticsDatabaseWithItsSchema()
        {
            string dir = Path.Combine(NewFolder(), "db");
            var db = new SqliteDbFactory(dir).NewStatisticsDatabase();

            Assert.True(File.Exists(Path.Combine(dir, "statistics.db")));
            Assert.True(db.TableExists("uploadStats"));
            Assert.Equal("0.0", db.ExecuteScalar<string>("select version from dbversion"));
        }

        // 025: an existing database is opened as it is; a zero-length file counts as missing and gets the schema.
        [Fact]
        public void SqliteFactoryKeepsAnExistingDatabaseAndRegeneratesAnEmptyFile()
        {
            string dir = NewFolder();
            File.WriteAllBytes(Path.Combine(dir, "statistics.db"), new byte[0]);
            var factory = new SqliteDbFactory(dir);
            factory.NewStatisticsDatabase().ExecuteNonQuery("insert into dbversion (version) values (?)", "9.9");

            var reopened = factory.NewStatisticsDatabase();
            Assert.True(reopened.TableExists("uploadStats"));
            Assert.Equal(2L, reopened.ExecuteCount("dbversion"));
        }

        // 017: AppSettings reads ValleLin.exe.config beside the program; an empty packages path falls back to the program folder.
        [Fact]
        public void AppSettingsReadTheClientConfigFile()
        {
            // The program folder is the shared context's (a fixed install path while Design.Mode holds, as in tests).
            string folder = Services.VALSAFENApplicationPath;
            bool madeFolder = !Directory.Exists(folder);
            Directory.CreateDirectory(folder);
            string config = Path.Combine(folder, "ValleLin.exe.config");
            string saved = File.Exists(config) ? File.ReadAllText(config) : null;
            File.WriteAllText(config,
                "<?xml version=\"1.0\"?><configuration><appSettings>" +
                "<add key=\"ApplicationName\" value=\"Online Backup\" />" +
                "<add key=\"MaxLogSizeInBytes\" value=\"1048576\" />" +
                "<add key=\"EnableSound\" value=\"true\" />" +
                "<add key=\"PackagesPath\" value=\"\" />" +
                "</appSettings></configuration>");
            try
            {
                Assert.Equal("Online Backup", AppSettings.ApplicationName);
                Assert.Equal(1048576, AppSettings.MaxLogSizeInBytes);
                Assert.True(AppSettings.EnableSound);
                Assert.Equal(Path.Combine(folder, "packages"), AppSettings.PackagesPath);
            }
            finally
            {
                if (saved == null) { File.Delete(config); } else { File.WriteAllText(config, saved); }
                if (madeFolder) { Directory.Delete(folder); }
            }
        }

        // 017: the null XML file answers as an empty one: a read by path gives the default and a
        // write is ignored.
        [Fact]
        public void NullXmlFileAnswersAsAnEmptyFile()
        {
            var file = new DorbeVex.Common.Xml.XmlFileNull();
            file.SetValue("Name", "value");
            Assert.Null(file.GetValue<string>("Name", "Value"));
        }

        // 012: this.Operation() takes its owner's log from Operation.Settings (the SDK puts its own there); null goes back to the default.
        [Fact]
        public void OperationsTakeTheirLogFromTheOperationSettings()
        {
            var sdkLog = new NullLogger();
            Operation.Settings = new FixedLogSettings(sdkLog);
            try
            {
                using (var op = new object().Operation("Upload"))
                {
                    Assert.Same(sdkLog, op.Log);
                }
            }
            finally
            {
                Operation.Settings = null;
            }

            using (var op = new object().Operation("Upload"))
            {
                Assert.NotSame(sdkLog, op.Log);
            }
        }

        private sealed class FixedLogSettings : OperationsSettings
        {
            private readonly ILog _log;

            public FixedLogSettings(ILog log)
            {
                _log = log;
            }

            public override ILog GetLog(object owner)
            {
                return _log;
            }
        }

        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "shared-parts-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static Control[] AllControls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c))).ToArray();
        }
    }
}
