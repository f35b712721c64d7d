/*
 * Carries the folder path and name of one deleted file, as listed in the paged deleted-files
 * result.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract]
    public class DeletedFileInfo
    {
        [DataMember]
        public string FolderPath { get; set; }

        [DataMember]
        public string FileName { get; set; }
    }
}
