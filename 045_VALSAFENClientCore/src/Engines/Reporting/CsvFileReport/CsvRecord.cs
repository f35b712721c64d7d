/*
 * One CSV report row: the file's path, size and modify date, a status, details, and the time the
 * record was built.
 */
using System;
using VALSAFEN.Client.Core.Tools;

namespace VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport
{
    /// <summary>
    /// Stucture representing single record in CsvFileReport.
    /// </summary>
    public struct CsvRecord
    {
        /// <summary>
        /// Chaining to this() initializes the struct so its auto-properties can be assigned in the
        /// constructor.
        /// </summary>
        public CsvRecord(string path, long size, DateTime modifyDate, string status, string details)
            : this()
        {
            Path = path;
            Size = size;
            ModifyDate = modifyDate;
            EventDate = SystemClock.Now;
            Status = status;
            Details = details;
        }

        public string Path { get; set; }
        public long Size { get; set; }
        public DateTime ModifyDate { get; set; }
        public DateTime EventDate { get; set; }
        public string Status { get; set; }
        public string Details { get; set; }
    }
}
