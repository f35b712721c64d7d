using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.SharedEverywhere;
using DorbeVex.ObraLio.Contracts;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Operations;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport
{
    /// <summary>
    /// Base of the CSV file reports: buffers report rows and writes them in batches through the
    /// writer. After one failed write the report is disabled, and later rows are dropped.
    /// </summary>
    public abstract class CsvFileReportBase : Logged, IDisposable
    {
        /// <summary>
        /// Used in report file names and parsed back by CsvReportExtractor.
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH-mm-ss";

        private readonly object reportLock = new object();
        private readonly string reportsFolder;
        private readonly IEventBus eventBus;
        private readonly ICsvFileReportWriter csvFileReportWriter;
        private bool disposed;
        private bool disabled;
        private List<string> lines;
        private string reportPath;

        protected string ListSeparator;

        protected abstract string GetReportPath(string reportsFolder);

        public abstract string Header { get; }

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
        /// Given to reports rebuilt from file names, which exist only to be deleted by retention.
        /// </summary>
        public static ICsvFileReportWriter NullWriter { get; } = new DoNothingReportWriter();

        public BackupType BackupType { get; private set; }
        public DateTime CreationTime { get; private set; }

        public string ReportPath
        {
            get
            {
                if (string.IsNullOrEmpty(reportPath))
                    reportPath = GetReportPath(reportsFolder);
                return reportPath;
            }
        }

        public void Delete()
        {
            try
            {
                File.Delete(ReportPath);
            }
            catch (Exception ex)
            {
                Log.Warn("CsvFileReportBase.Delete: file could not be deleted: {0}", ex.Message);
            }
        }

        public void Dispose()
        {
            lock (reportLock)
            {
                // Rows still buffered below the batch size are written now.
                if (!disposed && !disabled && lines != null && lines.Count > 0)
                    WriteLines(lines);
                disposed = true;
            }
        }

        public void WriteLine(CsvRecord csvRecord)
        {
            try
            {
                string line = NewLine(csvRecord);
                lock (reportLock)
                {
                    if (disposed || disabled)
                        return;
                    // The header goes only into the first batch.
                    if (lines == null)
                        lines = new List<string>(10000) { Header };
                    lines.Add(line);
                    if (lines.Count >= 10000)
                    {
                        WriteLines(lines);
                        lines.Clear();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "CsvFileReportBase.WriteLine: ignored");
            }
        }

        private string NewLine(CsvRecord csvRecord)
        {
            Guard.AgainstNullOrEmpty(csvRecord.Path, nameof(csvRecord.Path));
            Guard.AgainstLessZerro(csvRecord.Size, nameof(csvRecord.Size));
            Guard.AgainstNull(csvRecord.Status, nameof(csvRecord.Status));

            // Only the path is quoted. A default ModifyDate leaves its column empty.
            return string.Format("\"{0}\"{1}{2}{1}{3}{1}{4}{1}{5}{1}{6}", csvRecord.Path, ListSeparator,
                csvRecord.ModifyDate == default(DateTime) ? string.Empty : csvRecord.ModifyDate.ToString(DateTimeFormat),
                csvRecord.Size.ToSizeString(), csvRecord.EventDate.ToString(DateTimeFormat),
                csvRecord.Status, csvRecord.Details);
        }

        private void WriteLines(IReadOnlyCollection<string> batch)
        {
            try
            {
                csvFileReportWriter.Write(ReportPath, batch);
            }
            catch (Exception e)
            {
                Log.Error(e, "CsvFileReportBase.WriteLines: writing {0} failed, report disabled", ReportPath);
                eventBus?.Event<Warn>().Raise(string.Format(Resources.CsvFileReportBase_WriteLines_Failed_to_write_CSV_file_report___0_EventMsg, e.Message));
                disabled = true;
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
