/*
 * Authorized request to start a recovery: the items to restore and where to put them. Unlike in
 * RecoveryJobContract, Items is not marked required.
 */
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Recovery;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class RunRecoveryJobRequest: AuthorizedRequest
    {
        [DataMember]
        public RecoveryItemContract[] Items { get; set; }

        [DataMember]
        public string RestoreDestination { get; set; }
    }
}
