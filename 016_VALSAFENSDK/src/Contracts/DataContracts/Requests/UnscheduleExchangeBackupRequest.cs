/*
 * Inherits the required account name and schedule types, adding nothing.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class UnscheduleExchangeBackupRequest : UnscheduleFullAndIncrementalRequest
    {
    }
}
