/*
 * Empty data contract with no members, serialized with no fields.
 */
using System.Runtime.Serialization;


namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class UnsubscribeCallbackResponse
    {
    }
}
