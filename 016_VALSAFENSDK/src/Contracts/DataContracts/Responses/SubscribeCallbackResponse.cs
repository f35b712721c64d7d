/*
 * Has no data members, so it serializes with no fields.
 */
using System.Runtime.Serialization;


namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class SubscribeCallbackResponse
    {
    }
}
