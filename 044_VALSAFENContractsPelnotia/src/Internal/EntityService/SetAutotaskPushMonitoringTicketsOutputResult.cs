/*
 * Memberless result, so the reply carries no data.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class SetAutotaskPushMonitoringTicketsOutputResult
    {
    }
}
