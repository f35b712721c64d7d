using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    /// <summary>
    /// Has no DataContract attribute; validation requires Id to be non-blank.
    /// </summary>
    public class ImageStreamBackupJobContract : BackupJobContract
    {
        [DataMember]
        public string Id { get; set; }
    }
}
