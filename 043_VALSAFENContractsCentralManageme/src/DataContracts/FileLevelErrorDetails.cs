/*
 * Error summary for one backup scope error: the backup id, error id and description, the names in
 * TopItemsAffected, and TotalItemsAffected as a separate count that the array need not match.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class FileLevelErrorDetails
    {
        [DataMember]
        public string BackupId { get; set; }
        [DataMember]
        public int BackupScopeErrorId { get; set; }
        [DataMember]
        public string ErrorDescription { get; set; }
        [DataMember]
        public string[] TopItemsAffected { get; set; }
        [DataMember]
        public int TotalItemsAffected { get; set; }
    }
}
