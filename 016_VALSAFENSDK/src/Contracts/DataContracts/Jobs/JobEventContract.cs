/*
 * One timestamped message from a job, typed by MessageTypeContract; JobEventsContract carries an
 * array of these.
 */
using System;
using System.Runtime.Serialization;

using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    [DataContract]
    public class JobEventContract
    {
        [DataMember] public DateTime EventTime { get; set; }

        [DataMember] public MessageTypeContract MessageType { get; set; }

        [DataMember] public string Message { get; set; }
    }
}
