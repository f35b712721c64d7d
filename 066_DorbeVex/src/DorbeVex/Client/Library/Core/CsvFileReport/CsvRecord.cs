/*
 * Holds the values for one report row. The time of the event is stamped when the record is built,
 * not when the row is written.
 */
using DorbeVex.Common;

using System;

namespace DorbeVex.Client.Library.Core.CsvFileReport
{
    public struct CsvRecord
    {
        
        public CsvRecord(string path, long size, DateTime modifyDate, string status, string details)
            : this()
        {
            Path = path;
            Size = size;
            ModifyDate = modifyDate;
            // Set from SystemClock.Now at construction, so a batch flushed later still shows when
            // each event happened.
            EventDate = SystemClock.Now;
            Status = status;
            Details = details;
        }

        /// <summary>
        /// A default-constructed record has a null Path, which NewLine rejects.
        /// </summary>
        public string Path { readonly get; set; }
        public long Size { readonly get; set; }
        public DateTime ModifyDate { readonly get; set; }
        public DateTime EventDate { readonly get; set; }
        public string Status { readonly get; set; }
        public string Details { readonly get; set; }
    }
}
