/*
 * Recovery session contract that carries recovery progress; JobType always reads Recovery.
 */
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Recovery;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    [DataContract]
    public class RecoveryJobSessionContract : JobSessionContract
    {
        [DataMember]
        public RecoveryProgressContract RecoveryProgress { get; set; }

        /// <summary>
        /// This property is getter-only and has no DataMember, so it is not sent; each side
        /// computes it.
        /// </summary>
        public override JobTypeContract JobType
        {
            get { return JobTypeContract.Recovery; }
        }
    }
}
