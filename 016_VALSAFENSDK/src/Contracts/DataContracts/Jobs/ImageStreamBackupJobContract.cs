using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    /// <summary>
    /// Marked with the DataContract attribute; validation requires Id to be non-blank.
    /// </summary>
    [DataContract]
    public class ImageStreamBackupJobContract : BackupJobContract
    {
        [DataMember]
        public string Id { get; set; }
    }
}
