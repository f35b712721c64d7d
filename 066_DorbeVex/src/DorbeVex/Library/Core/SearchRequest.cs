/*
 * Search filter whose defaults leave every bound open. Any backup date and sizes from 0 to
 * long.MaxValue KB match, and name and extensions start as empty strings.
 */
using System;

namespace DorbeVex.Library.Core
{
    public class SearchRequest
    {
        public SearchRequest()
        {
            BackupDateFrom = DateTime.MinValue;
            BackupDateTo = DateTime.MaxValue;
            FileSizeInKbFrom = 0;
            FileSizeInKbTo = long.MaxValue;
            FileName = "";
            FileExtensions = "";
        }

        public string FileName { get; set; }
        public string FileExtensions { get; set; }
        public long FileSizeInKbFrom { get; set; }
        public long FileSizeInKbTo { get; set; }
        public DateTime BackupDateFrom { get; set; }
        public DateTime BackupDateTo { get; set; }
    }
}
