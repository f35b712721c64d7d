/*
 * Authorization check request whose members all come from BaseMfaRequest.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    [DataContract]
    public class IsAccountAuthorizedRequest : BaseMfaRequest
    {
    }
}
