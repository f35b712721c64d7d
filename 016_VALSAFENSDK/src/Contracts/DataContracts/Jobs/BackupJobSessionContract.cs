/*
 * Backup session contract that carries a progress snapshot; JobType always reads Backup.
 */
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    [DataContract]
    public class BackupJobSessionContract : JobSessionContract
    {
        [DataMember]
        public BackupJobProgressContract Progress { get; set; }

        [DataMember]
        public override JobTypeContract JobType
        {
            get { return JobTypeContract.Backup; }
            // The empty setter gives the serializer somewhere to write JobType on read, while the
            // getter keeps the value fixed.
            set { }
        }
    }
}
