/*
 * Has no members of its own beyond the inherited identity.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class RemoveOnlineBackupSettingsRequest : AuthorizedRequest
    {
    }
}
