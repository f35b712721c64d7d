/*
 * A CSV report that records only failed and warned files, written to a file named after the backup
 * id.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using DorbeVex.ObraLio.Contracts;
using System.IO;
using DorbeVex.Client.Library.Core.CsvFileReport;

namespace VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport
{
    public class CsvFileErrorReport : CsvFileReportBase
    {
        private readonly string _backupId;

        public CsvFileErrorReport(
            string reportsFolder, 
            System.DateTime creationTime, 
            BackupType btype, 
            ICsvFileReportWriter writer, 
            IEventBus eventBus,
            string backupId)
            :base(reportsFolder, creationTime, btype, writer, eventBus)
        {
            _backupId = backupId;
            SubscribeToEvents(eventBus);
        }

        protected override string GetReportPath(string reportsFolder)
        {
            // For backup id abc the path is reportsFolder\abc.csv; this name lacks the
            // type-and-date pattern that CsvReportExtractor.From parses.
            var fname = $"{_backupId}.csv";
            return Path.Combine(reportsFolder, fname);
        }

        private void SubscribeToEvents(IEventBus eventBus)
        {
            // With a null bus this class writes no lines at all.
            if (eventBus != null)
            {
                eventBus.Event<FileFailed>().Subscribe(args =>
                {
                    // Each event becomes one record, with status ERROR or WARNING and the event
                    // message as its details.
                    WriteLine(new CsvRecord(args.Path, args.Size, args.ModifyDate, "ERROR", args.Message));
                });

                eventBus.Event<FileWarning>().Subscribe(args => 
                {
                    WriteLine(new CsvRecord(args.Path, args.Size, args.ModifyDate, "WARNING", args.Message));
                });
            }
        }

        /// <summary>
        /// Each column name is quoted, and the names are joined by ListSeparator.
        /// </summary>
        public override string Header => $"\"Path\"{ListSeparator}\"Modify Date\"{ListSeparator}\"Size\"{ListSeparator}\"Backup Start Date\"{ListSeparator}\"Status\"{ListSeparator}\"Details\"";
    }
}
