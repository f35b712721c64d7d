/*
 * Holds search criteria whose defaults let everything through: sizes 0 to long.MaxValue KB, dates
 * 1900 to 5000, any extension.
 */
using System;

namespace DorbeVex.Client.Library.Core
{
    public class Filter
    {
        public int FileSizeInKbFrom;
        public DateTime BackupDateFrom = new DateTime(1900, 1, 1);
        public DateTime BackupDateTo = new DateTime(5000, 12, 31);
        public long FileSizeInKbTo = 9223372036854775807L;
        public string FileName = "";
        public string FileExtensions = ".*";
    }
}
