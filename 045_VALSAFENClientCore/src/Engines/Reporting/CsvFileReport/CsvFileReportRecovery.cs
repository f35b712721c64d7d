/*
 * A CSV report for a restore, stored under BackupType.None and named Restore plus the creation
 * time, that records recovered and failed files.
 */
using VALSAFEN.Client.Core.Events.FileFolder;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.Events.EventBus;
using System.IO;
using DorbeVex.Client.Library.Core.CsvFileReport;

namespace VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport
{
    public class CsvFileReportRecovery : CsvFileReportBase
    {
        public CsvFileReportRecovery(string reportsFolder, System.DateTime creationTime, ICsvFileReportWriter writer, IEventBus eventBus
            ) : base(reportsFolder, creationTime, BackupType.None, writer, eventBus)
        {
            SubscribeToEvents(eventBus);
        }

        private void SubscribeToEvents(IEventBus eventBus)
        {
            if (eventBus != null)
            {
                eventBus.Event<FileRecovered>().Subscribe(args =>
                {
                    // Skipped files still count as OK, with Skipped in the details column.
                    WriteLine(new CsvRecord(args.Path, args.Size, args.ModifyDate, "OK", args.Skipped ? "Skipped" : string.Empty));
                });

                eventBus.Event<FileRecoveryFailed>().Subscribe(args =>
                {
                    // Failure events carry no modify date, so default(DateTime), which is
                    // DateTime.MinValue, fills that column.
                    WriteLine(new CsvRecord(args.Path, args.Size, default(System.DateTime), "ERROR", args.Error));
                });
            }
        }

        /// <summary>
        /// Same columns as the backup report, except that the fourth is Restore Date.
        /// </summary>
        public override string Header => $"\"Path\"{ListSeparator}\"Modify Date\"{ListSeparator}\"Size\"{ListSeparator}\"Restore Date\"{ListSeparator}\"Status\"{ListSeparator}\"Details\"";

        protected override string GetReportPath(string reportsFolder)
        {
            // CsvReportExtractor.From maps the Restore prefix back to BackupType.None.
            string fname = $"Restore {CreationTime.ToString(DateTimeFormat)}.csv";
            return Path.Combine(reportsFolder, fname);
        }
    }

}
