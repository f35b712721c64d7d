using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using VALSAFEN.Client.Core.Engines.Migration;
using VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Events.Notifications;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// Reports and migration (045 chunk G): the restore CSV report written from the event bus, and
    /// the rules the migration diff rows rest on. The backup CSV report waits on FileArgs (045
    /// Events, with the MSSql/Exchange units); the e-mail report and the migration pass on Account.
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
