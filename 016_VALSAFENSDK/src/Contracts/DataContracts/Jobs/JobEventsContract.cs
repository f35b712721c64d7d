/*
 * A job session subtype whose payload is the array of its events.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    [DataContract]
    public class JobEventsContract : JobSessionContract
    {
        [DataMember] public JobEventContract[] Events { get; set; }
    }
}
