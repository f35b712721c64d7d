/*
 * Rebuilds a report object from a file name of the form "<type> <stamp>". The 19-character stamp
 * is split off the end, and the rest is parsed into a BackupType and a creation time. The result
 * uses the null writer and no event bus, so it cannot record rows.
 */
using DorbeVex.ObraLio.Contracts;

using System;
using System.Globalization;
using System.IO;

namespace DorbeVex.Client.Library.Core.CsvFileReport
{
    public static class CsvReportExtractor
    {
        public static CsvFileReportBase From(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentNullException(nameof(path));

            var dir = Path.GetDirectoryName(path);
            var name = Path.GetFileNameWithoutExtension(path);

            const int DateString = 19; // Note input format: yyyy-MM-dd HH-mm-ss // 19 characters.
            // Names shorter than 19 characters make Substring throw, and
            // CsvFileReportRetention.Keep catches that and logs it. For example, "Recovery " plus
            // a stamp gives "Recovery".
            var typeName = name.Substring(0, name.Length - DateString).Trim();
            var dateString = name.Substring(typeName.Length).Trim();
            // Files named "Changes" are read as the Archive backup type.
            typeName = typeName == "Changes" ? "Archive" : typeName;
            // The match ignores case; an unknown type name throws.
            var type = (BackupType) Enum.Parse(typeof (BackupType), typeName, true);
            var time = DateTime.ParseExact(dateString, CsvFileReportBase.DateTimeFormat, CultureInfo.InvariantCulture);
            if (type == BackupType.BackupFile)
            {
                return new CsvFileReportRecovery(dir, time, CsvFileReportBase.NullWriter, null);
            }
            else
            {
                return new CsvFileReport(dir, time, type, CsvFileReportBase.NullWriter, null);
            }
        }
    }
}
