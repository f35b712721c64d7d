/*
 * Deletes old report files of one backup type, keeping only the newest. Every given path is parsed
 * back into a report object by CsvReportExtractor and filtered by type. The reports are then
 * sorted by creation time, and every report beyond the requested count is deleted and added to
 * Removed.
 */
using Operations.Logger;
using DorbeVex.ObraLio.Contracts;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DorbeVex.Client.Library.Core.CsvFileReport
{
    public class CsvFileReportRetention : ICsvFileReportRetention
    {
        private static readonly ILog Log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Shared instance whose Keep does nothing, so no report is ever deleted.
        /// </summary>
        public static readonly ICsvFileReportRetention KeepAllways = new DoNothingReportRetention();
        
        readonly string[] existingReportPaths;

        public CsvFileReportRetention(string[] files)
        {
            if (files == null)
                throw new ArgumentNullException("CsvFileReportRetention: parameter files '{0}'.");
            existingReportPaths = files;
        }
        /// <summary>
        /// Collects reports across all Keep calls on this instance; it is never cleared.
        /// </summary>
        readonly List<CsvFileReportBase> removed = new List<CsvFileReportBase>();

        public void Keep(BackupType retentType, int keepLast)
        {
            // Zero is accepted and means that every report of the given type is deleted.
            if (keepLast < 0)
                throw new ArgumentException("CsvFileReportRetention.Keep: must be positive.");

            var existingReports = new List<CsvFileReportBase>();
            foreach (var existingReportPath in existingReportPaths)
            {
                try
                {
                    var report = CsvReportExtractor.From(existingReportPath);
                    if (report.BackupType == retentType)
                        existingReports.Add(report);
                }
                catch (Exception e)
                {
                    // A file whose name doesn't parse as a report is skipped, so it is never
                    // deleted.
                    Log.Warn("CsvFileReportRetention.Keep_Error_creating_report_from_file__Ignored_Message__0" + e.Message);
                }
            }

            if (keepLast < existingReports.Count)
            {
                // Newest first. For example, with five matching reports and keepLast 2, the two
                // newest are taken out of the list and the other three are deleted.
                existingReports.Sort((a, b) => b.CreationTime.CompareTo(a.CreationTime));
                existingReports.RemoveRange(0, keepLast);
                foreach (var deleting in existingReports)
                {
                    deleting.Delete();
                    removed.Add(deleting);
                }
            }
        }

        public List<CsvFileReportBase> Removed
        {
            get { return removed; }
        }

        private class DoNothingReportRetention : ICsvFileReportRetention
        {
            public void Keep(BackupType retentType, int keepLast)
            {
            }
        }
    }
}
