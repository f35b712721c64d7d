/*
 * One stored version of a file, linking its details, list, delta and version ids with the version
 * date, size and backup date.
 */
using System;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService
{
    [Serializable]
    public class FileVersion
    {
        public long FileDetailsID { get; set; }
        public long FileListID { get; set; }
        public long DeltaDetailsID { get; set; }
        public DateTime VersionDate { get; set; }
        public long Size { get; set; }
        public DateTime BackupDate { get; set; }
        public Int64 FileVersionID { get; set; }
    }
}
