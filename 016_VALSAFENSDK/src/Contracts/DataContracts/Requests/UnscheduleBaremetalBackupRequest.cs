/*
 * Reuses the full-and-incremental unschedule request without adding members.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class UnscheduleBaremetalBackupRequest : UnscheduleFullAndIncrementalRequest
    {
    }
}
