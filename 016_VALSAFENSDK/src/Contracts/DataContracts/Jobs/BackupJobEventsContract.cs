using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    /// <summary>
    /// Events for one backup session; JobType is marked as a data member, with an empty setter.
    /// </summary>
    [DataContract]
    public class BackupJobEventsContract : JobSessionContract
    {
        [DataMember]
        public BackupJobEventContract[] Events { get; set; }

        [DataMember]
        public override JobTypeContract JobType
        {
            get { return JobTypeContract.Backup; }
            set { }
        }
    }
}
