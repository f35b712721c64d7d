/*
 * Carries only the inherited identity and no parameters.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class PauseOnlineBackupRequest : AuthorizedRequest
    {
    }
}
