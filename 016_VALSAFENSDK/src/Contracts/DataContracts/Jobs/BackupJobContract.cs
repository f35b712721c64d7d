/*
 * Abstract base for backup job requests. WindowsUser and CallingProcessName are required in the
 * payload, and the job validators in Extensions also reject blank values for either.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    [DataContract]
    public abstract class BackupJobContract : JobContract
    {
        [DataMember(IsRequired = true)]
        public string WindowsUser { get; set; }

        [DataMember]
        public DateTime EndTime { get; set; }

        [DataMember(IsRequired = true)]
        public string CallingProcessName { get; set; }
    }
}
