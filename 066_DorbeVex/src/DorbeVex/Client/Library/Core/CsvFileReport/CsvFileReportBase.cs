/*
 * Buffers CSV report rows in memory and hands them in batches to an ICsvFileReportWriter, putting
 * the header row at the top of the first batch. Subclasses supply the header text and the report
 * file name. WriteLine formats a CsvRecord into a row and adds it to a shared list under
 * reportLock. The list is written out when it reaches 10000 rows, and any rows left over are
 * written on Dispose. If a write fails, the report disables itself, so later rows are dropped
 * instead of being retried.
 */
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.SharedContext.Logging;
using VALSAFEN.SharedEverywhere;

using VALSAFEN.Client.Core.Events.Notifications;
using DorbeVex.Common;
using DorbeVex.ObraLio.Contracts;

using System;
using System.Collections.Generic;
using System.Globalization;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport;

namespace DorbeVex.Client.Library.Core.CsvFileReport
{
    public abstract class CsvFileReportBase : Logged, IDisposable
    {
        /// <summary>
        /// Hyphens keep the time stamp usable in a file name. The stamp is always 19 characters
        /// long, and CsvReportExtractor depends on that length when it parses report names back.
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH-mm-ss";

        /// <summary>
        /// Guards lines, disposed and disabled, so that concurrent WriteLine calls and Dispose
        /// never flush the same batch twice.
        /// </summary>
        private readonly object reportLock = new object(); // lock for write, flush.
        private readonly string reportsFolder;
        private readonly IEventBus eventBus;
        
        /// <summary>
        /// Taken from the current culture, for example "," in en-US, so the report opens as columns
        /// in spreadsheet tools set up for that culture.
        /// </summary>
        protected string ListSeparator;

        private readonly ICsvFileReportWriter csvFileReportWriter;
        private bool disposed;
        private bool disabled;
        /// <summary>
        /// Stays null until the first row arrives, so a report that gets no rows never writes a
        /// file, not even a header.
        /// </summary>
        private List<string> lines;
        private string reportPath;
        
        /// <summary>
        /// Called lazily from ReportPath rather than from this constructor, so a subclass can rely
        /// on CreationTime and ListSeparator already being set.
        /// </summary>
        protected abstract string GetReportPath(string reportsFolder);

        protected CsvFileReportBase(string reportsFolder, DateTime creationTime, BackupType btype, ICsvFileReportWriter writer, IEventBus eventBus)
        {
            Guard.AgainstNullOrEmpty(reportsFolder, nameof(reportsFolder));
            Guard.AgainstNull(writer, nameof(writer));

            ListSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

            CreationTime = creationTime;
            BackupType = btype;
            this.reportsFolder = reportsFolder;
            this.eventBus = eventBus;
            
            csvFileReportWriter = writer;
        }

        /// <summary>
        /// Returns a disposable that does nothing when disposed.
        /// </summary>
        public static readonly IDisposable EmptyReport = new DoNothingOnDispose();
        /// <summary>
        /// Shared writer that ignores everything it is given. CsvReportExtractor uses it so that
        /// reports rebuilt from existing files can be deleted but never written to.
        /// </summary>
        private static readonly ICsvFileReportWriter NullReportWriter = new DoNothingReportWriter();

        public string ReportPath
        {
            get
            {
                // The path is worked out on first use and then cached for the life of the
                // instance.
                if (string.IsNullOrEmpty(reportPath))
                    reportPath = GetReportPath(reportsFolder);
                return reportPath;
            }
        }

        public static ICsvFileReportWriter NullWriter => NullReportWriter;

        /// <summary>
        /// Exceptions are logged as warnings and not rethrown. CsvFileReportRetention therefore
        /// counts a report as removed even if the delete failed.
        /// </summary>
        public void Delete()
        {
            try
            {
                if (Log.IsDebugEnabled)
                    Log.Debug("Delete: Path='{0}'", ReportPath);
                File.Delete(ReportPath);
                if (Log.IsDebugEnabled) Log.Debug("Delete: done.");
            }
            catch (Exception ex)
            {
                Log.Warn("CsvFileReportBase.Delete_Exception_File_could_not_be_deleted_Message___0_", ex.Message);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            lock (reportLock)
            {
                // A disabled report skips this final flush, which keeps a failing writer from
                // being called again.
                if (!disposed && !disabled && lines != null && lines.Count > 0)
                    WriteLines(lines);
            }
            disposed = true;
        }

        public void WriteLine(CsvRecord csvRecord)
        {
            try
            {
                // The row is formatted before the lock is taken, which keeps formatting work out
                // of the locked section. Any exception from the guards or the formatting is logged
                // by the catch below and the row is dropped.
                string line = NewLine(csvRecord);
                lock (reportLock)
                {
                    if (!disposed && !disabled)
                    {
                        // The header goes in as the first entry of the first batch. Later batches
                        // reuse the cleared list, so the header is never repeated.
                        if (lines == null)
                            lines = new List<string>(10000) { Header };
                        lines.Add(line);

                        // The batch is flushed at 10000 entries, header included. With capacity
                        // 10000 set above, the list never has to grow.
                        if (lines.Count >= 10000)
                        {
                            WriteLines(lines);
                            lines.Clear();
                        }    
                    }
                }
                
            }
            catch (Exception e)
            {
                Log.Error(e, "CsvFileReportBase.WriteLine_Exception__Ignored");
            }
        }

        public abstract string Header { get; }
        
        public string NewLine(CsvRecord csvRecord)
        {
            Guard.AgainstEmpty(csvRecord, nameof(csvRecord));
            var path = csvRecord.Path;
            Guard.AgainstNullOrEmpty(path, nameof(csvRecord.Path));
            Guard.AgainstLessZerro(csvRecord.Size, nameof(csvRecord.Size));
            Guard.AgainstNull(csvRecord.Status, nameof(csvRecord.Status));

            path = GetActualPath(path);
            // Produces path, modify date, size, event date, status and details, joined by
            // ListSeparator, with only the path wrapped in quotes. An unset ModifyDate, as
            // recovery failures pass, leaves its column empty.
            return string.Format("\"{0}\"{1}{2}{1}{3}{1}{4}{1}{5}{1}{6}", path, ListSeparator,
                csvRecord.ModifyDate == default(DateTime)
                    ? string.Empty
                    : csvRecord.ModifyDate.ToString(DateTimeFormat),
                csvRecord.Size.ToSizeString(), csvRecord.EventDate.ToString(DateTimeFormat),
                csvRecord.Status, csvRecord.Details);
        }

        /// <summary>
        /// Override point for changing the path before it is written; the base class leaves it
        /// unchanged.
        /// </summary>
        protected virtual string GetActualPath(string path)
        {
            return path;
        }
        
        /// <summary>
        /// Runs only while reportLock is held, because both callers take the lock first.
        /// </summary>
        private void WriteLines(IReadOnlyCollection<string> lines)
        {
            using (var op = this.Operation("CsvFileReportBase.WriteLines_Writing_file_report___0_file_rows", lines.Count))
            {
                try
                {
                    csvFileReportWriter.Write(ReportPath, lines);
                }
                catch (Exception e)
                {
                    op.Error(e, "CsvFileReportBase.WriteLines_Writing_file_report___0_failed_Exception_Disabling");
                    eventBus?.Event<Warn>().Raise(string.Format(VALSAFEN.Client.Core.Properties.Resources.CsvFileReportBase_WriteLines_Failed_to_write_CSV_file_report___0_EventMsg, e.Message));
                    // Once set, this makes WriteLine and Dispose ignore all further rows.
                    disabled = true;
                }
            }
        }

        
        public BackupType BackupType { get; private set; }
        public DateTime CreationTime { get; private set; }

        private sealed class DoNothingOnDispose : IDisposable
        {
            public void Dispose()
            {
            }
        }

        private sealed class DoNothingReportWriter : ICsvFileReportWriter
        {
            public void Write(string path, IEnumerable<string> lines)
            {
            }
        }
    }
}
