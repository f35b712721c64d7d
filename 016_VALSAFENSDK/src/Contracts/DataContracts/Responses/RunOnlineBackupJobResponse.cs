/*
 * Response to starting an online backup. It is itself a job session whose JobType always reads
 * Backup; that property is getter-only and has no DataMember.
 */
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class RunOnlineBackupJobResponse: JobSessionContract
    {
        public override JobTypeContract JobType
        {
            get { return JobTypeContract.Backup; }
        }
    }
}
