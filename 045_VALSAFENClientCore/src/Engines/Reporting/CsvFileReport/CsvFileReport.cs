/*
 * A CSV report of file outcomes in a backup: uploaded, failed, warned and unchanged files are each
 * written as one record with status OK, ERROR, WARNING or UNCHANGED as the event bus raises them.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using DorbeVex.ObraLio.Contracts;
using System;
using System.IO;
using DorbeVex.Client.Library.Core.CsvFileReport;

namespace VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport
{
    public class CsvFileReport: CsvFileReportBase
    {
        public CsvFileReport(string reportsFolder, 
                      System.DateTime creationTime, 
                      BackupType btype, 
                      ICsvFileReportWriter writer, 
                      IEventBus eventBus
            ) : base(reportsFolder, creationTime, btype, writer, eventBus)
        {
            SubscribeToEvents(eventBus);
        }

        protected override string GetReportPath(string reportsFolder)
        {
            // The name is the backup type, a space and the creation time in DateTimeFormat, which
            // is the layout CsvReportExtractor.From splits back into type and date.
            string fname = $"{BackupType} {CreationTime.ToString(DateTimeFormat)}.csv";
            return Path.Combine(reportsFolder, fname);
        }

        private void SubscribeToEvents(IEventBus eventBus)
        {
            // A null bus, which is what CsvReportExtractor passes, leaves the report with no
            // subscriptions.
            if (eventBus != null)
            {
                eventBus.Event<FileUploaded>().Subscribe(args =>
                {
                    WriteLine(new CsvRecord(args.Path, args.Size, args.ModifyDate, "OK", System.String.Empty));
                });

                eventBus.Event<FileFailed>().Subscribe(args =>
                {
                    WriteLine(new CsvRecord(args.Path, args.Size, args.ModifyDate, "ERROR", args.Message));
                });

                eventBus.Event<FileWarning>().Subscribe(args =>
                {
                    WriteLine(new CsvRecord(args.Path, args.Size, args.ModifyDate, "WARNING", args.Message));
                });

                // FileUnchanged is subscribed with a three-argument delegate, so the cast selects
                // that Subscribe overload and the values arrive as separate parameters instead of
                // an args object.
                eventBus.Event<FileUnchanged>().Subscribe(
                    (Action<string, long, System.DateTime>)((filePath, size, modifyDate) =>
                {
                    WriteLine(new CsvRecord(filePath, size, modifyDate, "UNCHANGED", System.String.Empty));
                }));
            }
        }

        public override string Header => $"\"Path\"{ListSeparator}\"Modify Date\"{ListSeparator}\"Size\"{ListSeparator}\"Backup Start Date\"{ListSeparator}\"Status\"{ListSeparator}\"Details\"";
    }
}
