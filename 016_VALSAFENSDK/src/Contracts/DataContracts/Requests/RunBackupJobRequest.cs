/*
 * Abstract base that adds a Windows user, an end time and a calling process name to backup run
 * requests; both strings are required and cannot serialize as null.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public abstract class RunBackupJobRequest : AuthorizedRequest
    {
        [DataMember(IsRequired = true, EmitDefaultValue = false)] public string WindowsUser { get; set; }

        [DataMember]
        public DateTime EndTime { get; set; }

        [DataMember(IsRequired = true, EmitDefaultValue = false)]
        public string CallingProcessName { get; set; }
    }
}
