/*
 * Carries only the inherited identity, with no further parameters.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class CancelOnlineBackupRequest : AuthorizedRequest
    {
    }
}
