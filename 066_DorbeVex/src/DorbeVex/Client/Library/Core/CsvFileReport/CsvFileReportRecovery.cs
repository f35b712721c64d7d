/*
 * Records the outcome of each file recovery as one CSV row, using the events it subscribes to on
 * the event bus. Recovered files get a success status, with a note when the file was skipped.
 * Failed files get a failure status and the error text. The report file is named "Recovery"
 * followed by the creation time stamp.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.Client.Library.Events.FileFolder;
using DorbeVex.ObraLio.Contracts;
using System;
using DorbeVex.Common;
using System.IO;
using DorbeVex.Client.Library.Resources;
using TextResources=DorbeVex.Client.Library.Resources.Texts;

namespace DorbeVex.Client.Library.Core.CsvFileReport
{
    public class CsvFileReportRecovery : CsvFileReportBase
    {
        public CsvFileReportRecovery(string reportsFolder, DateTime creationTime, ICsvFileReportWriter writer, IEventBus eventBus)
            : base(reportsFolder, creationTime, BackupType.BackupFile, writer, eventBus)
        {
            Subscribe(eventBus);
        }

        private void Subscribe(IEventBus eventBus)
        {
            // A null event bus means no rows can ever arrive. CsvReportExtractor passes null, so
            // reports it rebuilds only serve as handles for retention and deletion.
            if (eventBus != null)
            {
                eventBus.Event<FileRecovered>().Subscribe(OnFileRecovered);
                eventBus.Event<FileRecoveryFailed>().Subscribe(OnFileRecoveryFailed);
            }
        }

        public override string Header
        {
            get
            {
                // Six quoted column names in the same order NewLine writes the fields.
                return string.Format("\"Path\"{0}\"LastModifDate\"{0}\"Size\"{0}\"FinishDate\"{0}\"Status\"{0}\"Details\"",
                    ListSeparator);
            }
        }

        protected override string GetReportPath(string reportsFolder)
        {
            // The name has no extension, and CsvReportExtractor splits the "Recovery" prefix from
            // the trailing 19-character stamp when it reads the name back.
            var reportName = string.Format("Recovery {0}", CreationTime.ToString(DateTimeFormat));
            return Path.Combine(reportsFolder, reportName);
        }

        private void OnFileRecovered(FileRecoveredArgs e)
        {
            WriteLine(new CsvRecord(e.Path, e.Size, e.ModifyDate, Texts.CsvFileReportRecovery_OnFileRecovered_State_Successed, e.Skipped ? Texts.CsvFileReportRecovery_OnFileRecovered_Alerady_exists_skipped : string.Empty));
        }

        private void OnFileRecoveryFailed(FileRecoveryFailedArgs e)
        {
            // default(DateTime) makes NewLine leave the modify date column empty for failed files.
            WriteLine(new CsvRecord(e.Path, e.Size, default(DateTime), Texts.CsvFileReportRecovery_OnFileRecoveryFailed_State_Failed, e.Error));
        }
    }
}
