/*
 * Deletes old CSV reports of one backup type so that only the newest remain. Keep parses each
 * given path with CsvReportExtractor.From, logs a warning for files that fail to parse and skips
 * them, then deletes the surplus reports and collects them in Removed. KeepAllways does nothing,
 * so every report stays.
 */
using Operations.Logger;
using DorbeVex.ObraLio.Contracts;
using System;
using System.Collections.Generic;
using static System.Context;
using System.Reflection;
using DorbeVex.Client.Library.Core.CsvFileReport;

namespace VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport
{
    public class CsvFileReportRetention : ICsvFileReportRetention
    {
        public static readonly ICsvFileReportRetention KeepAllways = new CsvFileReportRetentionNull();

        private static readonly ILog log = I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string[] files;
        /// <summary>
        /// Accumulates across calls to Keep; Removed returns this same list.
        /// </summary>
        private readonly List<CsvFileReportBase> removed = new List<CsvFileReportBase>();

        public CsvFileReportRetention(string[] files)
        {
            if (files == null)
            {
                throw new ArgumentNullException("files"); 
            }
            this.files = files;
        }

        public void Keep(BackupType retentType, int keepLast)
        {
            if (keepLast < 0)
            {
                throw new ArgumentException("keepLast cannot be negative");
            }

            var reports = new List<CsvFileReportBase>();
            foreach (var filePath in files)
            {
                try
                {
                    var report = CsvReportExtractor.From(filePath);
                    if (report.BackupType == retentType)
                    {
                        reports.Add(report);
                    }
                }
                catch (Exception e)
                {
                    log.Warn("Cannot load CsvReport: " + e.Message);
                }
            }

            // Example: with five matching reports and keepLast 2, the list is sorted newest first,
            // RemoveRange drops the two newest from the list, and the three left are deleted.
            // keepLast 0 deletes every matching report, and keepLast at or above the count deletes
            // none.
            if (keepLast < reports.Count)
            {
                reports.Sort((r1, r2) => r2.CreationTime.CompareTo(r1.CreationTime));
                reports.RemoveRange(0, keepLast);
                foreach (var report in reports)
                {
                    report.Delete();
                    removed.Add(report);
                }
            }
        }

        public List<CsvFileReportBase> Removed
        {
            get { return removed; }
        }

        #region TCsvFileReportRetentNull
        private class CsvFileReportRetentionNull : ICsvFileReportRetention
        {
            public void Keep(BackupType retentType, int keepLast)
            {
            }
        }
        #endregion
    }
}
