/*
 * Rebuilds a report object from a report file name of the form type, space, date, choosing a
 * recovery report for Restore and a backup report for any other type.
 */
using DorbeVex.ObraLio.Contracts;
using System;
using System.Globalization;
using System.IO;
using DorbeVex.Client.Library.Core.CsvFileReport;

namespace VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport
{
    public static class CsvReportExtractor
    {
        /// <summary>
        /// Creates the CsvFileReportBase from file path.
        /// </summary>
        public static CsvFileReportBase From(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException("path");
            }
            
            var dir = Path.GetDirectoryName(path);
            string fname = Path.GetFileNameWithoutExtension(path);
            // The last DateTimeFormat.Length characters are taken as the date, which assumes the
            // formatted date is as long as the format string; a name shorter than that throws from
            // Substring.
            string bType = fname.Substring(0, fname.Length - CsvFileReportBase.DateTimeFormat.Length).Trim();
            string date = fname.Substring(bType.Length).Trim();
            bType = bType == "Restore" ? "None" : bType;
            var type = (BackupType) Enum.Parse(typeof (BackupType), bType, true);
            var fdate = DateTime.ParseExact(date, CsvFileReportBase.DateTimeFormat, CultureInfo.InvariantCulture);
            // Reports built here get NullWriter and no event bus.
            return type == BackupType.None 
                ? new CsvFileReportRecovery(dir, fdate, CsvFileReportBase.NullWriter, null) 
                : (CsvFileReportBase) new CsvFileReport(dir, fdate, type, CsvFileReportBase.NullWriter, null);
        }
    }
}
