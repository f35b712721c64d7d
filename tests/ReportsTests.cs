using System;
using VALSAFEN.Client.Core.Engines.Migration;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// Reports and migration (045 chunk G). The CSV file report, the e-mail report and the migration
    /// pass wait on Logged/Account and chunk B; here the rules the migration diff rows rest on.
    /// </summary>
    public class ReportsTests
    {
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
