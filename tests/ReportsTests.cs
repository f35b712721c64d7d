using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.Statistics;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Tools.Throttling;
using DorbeVex.ObraLio.Transfer;
using VALSAFEN.Client.Core.Engines.Migration;
using VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Engines.Reporting.Mail;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// Reports and migration: the restore and backup CSV reports written from the event
    /// bus, the backup e-mail report sent through the relay, and the rules the migration diff rows
    /// rest on (the migration pass itself: MigrationTests).
    /// </summary>
    public class ReportsTests
    {
        [Fact]
        public void RestoreCsvReportIsWrittenFromTheRestoreEvents()
        {
            var folder = Path.Combine(Path.GetTempPath(), "csvreport-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var bus = new EventBus();
                string path;
                using (var report = new CsvFileReportRecovery(folder, new DateTime(2026, 12, 13, 10, 20, 30), new CsvFileReportWriter(), bus))
                {
                    bus.Event<FileRecovered>().Raise(new FileRecoveredArgs(@"C:\docs\a.txt", 2048, new DateTime(2026, 1, 2, 3, 4, 5), false));
                    bus.Event<FileRecovered>().Raise(new FileRecoveredArgs(@"C:\docs\b.txt", 10, new DateTime(2026, 1, 2, 3, 4, 5), true));
                    bus.Event<FileRecoveryFailed>().Raise(new FileRecoveryFailedArgs(@"C:\docs\c.txt", 5, "denied"));
                    path = report.ReportPath;
                }

                Assert.Equal(Path.Combine(folder, "Restore 2026-12-13 10-20-30.csv"), path);
                var lines = File.ReadAllLines(path);
                Assert.Equal(4, lines.Length);
                Assert.Equal("\"Path\",\"Modify Date\",\"Size\",\"Restore Date\",\"Status\",\"Details\"", lines[0]);
                Assert.StartsWith("\"C:\\docs\\a.txt\",2026-01-02 03-04-05,", lines[1]);
                Assert.EndsWith(",OK,", lines[1]);
                Assert.EndsWith(",OK,Skipped", lines[2]);
                // A failed file has no modify date: its column stays empty.
                Assert.StartsWith("\"C:\\docs\\c.txt\",,", lines[3]);
                Assert.EndsWith(",ERROR,denied", lines[3]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CsvReportIsDisabledWithOneWarningAfterAFailedWrite()
        {
            var bus = new EventBus();
            var warnings = new List<string>();
            bus.Event<Warn>().Subscribe(w => warnings.Add(w));
            var writer = new FailingWriter();

            using (var report = new CsvFileReportRecovery(Path.GetTempPath(), DateTime.Now, writer, bus))
            {
                for (int i = 0; i < 10001; i++)
                    bus.Event<FileRecovered>().Raise(new FileRecoveredArgs(@"C:\f" + i, 1, DateTime.Now, false));
            }

            // The first full batch fails; the rows after it and the final flush are dropped.
            Assert.Equal(1, writer.Calls);
            Assert.Single(warnings);
        }

        private sealed class FailingWriter : ICsvFileReportWriter
        {
            public int Calls;

            public void Write(string path, IEnumerable<string> lines)
            {
                Calls++;
                throw new IOException("disk full");
            }
        }

        // The e-mail report of a backup, as OnlineBackupSession builds and sends it at its end: the
        // HTML report of the statistics goes through the client's e-mail relay contract
        // (IEmailUtilities, bound by the start path from UrlEmailRelay) to the stand-in's relay, from
        // the brand's sender to the signed-in account's address.
        [Fact]
        public void BackupEmailReportIsSentThroughTheRelayToTheAccountAddress()
        {
            string folder = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder, 8780))
            {
                standIn.Start();
                standIn.CreateAccount("erin", "secret1", "Erin", "erin@example.test", false, true);
                var loader = new BuildLoader();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
                Global.BuildLoader = loader;
                Bootstrapper.SetupWeb();
                Bootstrapper.SetupDatabase();
                var account = Global.AuthServiceFactory.Create().Auth(new Credentials { Login = "erin", Password = "secret1" }, null, null);
                // The report address is the user's setting. The stand-in serves no entity branding
                // (its WCF hosts hold the content URL's port), so the built-in brand gives the sender,
                // as it does for a build or entity without branding.
                account.Email = "erin@example.test";
                Global.RebrandingHolder.SetRebranding(null);

                var caption = Global.RebrandingHolder.ApplicationCaptionBranded;
                var statistics = new OnlineBackupStatistics(new EventBus());
                statistics.AddFail(@"C:\docs\locked.doc", "in use");
                var report = new OnlineBackupEmailReport(statistics, account.Login, caption) { Subject = "Backup report", BackupName = "Documents" };
                bool sent = new EmailSender().Send(report, account);

                Assert.True(sent);
                var mail = standIn.Store.Change(d => d.Records.Single(r => r.Kind == "Email"));
                Assert.Equal("erin@example.test", mail.UserName);
                var lines = mail.Text.Split(new[] { '\n' }, 3);
                Assert.Equal(Global.RebrandingHolder.EmailReportsFromAddress, lines[0]);
                Assert.Equal("Backup report", lines[1]);
                // The failed file of the statistics is listed in the HTML body under its reason.
                Assert.Contains("C:\\docs\\locked.doc", lines[2]);
                Assert.Contains("in use", lines[2]);
            }
        }

        // The backup's CSV report as the agent's engine gets it: the OnlineBackupSession that
        // Agent.Engine builds for a request writes one line per file event of the run into the
        // account's reports folder when the session ends.
        [Fact]
        public void BackupCsvReportIsWrittenFromTheFileEventsOfTheRun()
        {
            string folder = Path.Combine(Path.GetTempPath(), "csvbackup-" + Guid.NewGuid().ToString("N"));
            string login = "kai" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                using (var standIn = new StandIn(folder, 8780))
                {
                    standIn.Start();
                    standIn.CreateAccount(login, "secret1", "Kai", "kai@example.test", false, true);
                    var loader = new BuildLoader();
                    loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
                    Global.BuildLoader = loader;
                    Bootstrapper.SetupWeb();
                    Bootstrapper.SetupDatabase();
                    var account = Global.AuthServiceFactory.Create().Auth(new Credentials { Login = login, Password = "secret1" }, null, null);
                    var bus = new EventBus();
                    var request = new Request { Type = BackupType.Online, Credo = new Credentials { Login = login } };
                    var speed = new InstantSpeedCalculator(bus);

                    using (new OnlineBackupSession(account, request, new ExponentialGrowthBatcher(), new EmptyCancellation(), bus,
                        new ProtectRepository(DB.ProtectSync()), new BackupStatisticsFactory().Create(request.Type, bus, false), speed,
                        new Throttler(speed, account.Settings), Guid.NewGuid()))
                    {
                        bus.Event<FileUploaded>().Raise(new FileUploadedArgs(@"C:\docs\a.txt", 2048, new DateTime(2026, 1, 2, 3, 4, 5), 2048));
                        bus.Event<FileFailed>().Raise(Args.FileFailed(new BackupsetFile(@"C:\docs\b.txt", 10, new DateTime(2026, 1, 2, 3, 4, 5)), "in use"));
                    }

                    var report = Directory.GetFiles(ApplicationSettings.CsvReportsFolderFor(login), "*.csv").Single();
                    Assert.StartsWith("FileFolder ", Path.GetFileName(report));
                    var lines = File.ReadAllLines(report);
                    Assert.Equal(3, lines.Length);
                    Assert.Equal("\"Path\",\"Modify Date\",\"Size\",\"Backup Start Date\",\"Status\",\"Details\"", lines[0]);
                    Assert.StartsWith("\"C:\\docs\\a.txt\",2026-01-02 03-04-05,", lines[1]);
                    Assert.EndsWith(",OK,", lines[1]);
                    Assert.StartsWith("\"C:\\docs\\b.txt\",", lines[2]);
                    Assert.EndsWith(",ERROR,in use", lines[2]);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MigrationDiffRowValuesAreQuotedOnlyWhenTheyHoldSeparatorsOrQuotes()
        {
            Assert.Equal("", MigrationCsv.Escape(null));
            Assert.Equal(@"C:\plain\file.txt", MigrationCsv.Escape(@"C:\plain\file.txt"));
            Assert.Equal("\"a,\"\"b\"", MigrationCsv.Escape("a,\"b"));
        }

        [Fact]
        public void MigrationDiffTimesAreWholeEpochSecondsInUtc()
        {
            var utc = new DateTime(2020, 1, 1, 0, 0, 1, 900, DateTimeKind.Utc);

            Assert.Equal("1577836801", MigrationCsv.ToEpochSeconds(utc));
            Assert.Equal("1577836801", MigrationCsv.ToEpochSeconds(utc.ToLocalTime()));
        }
    }
}
