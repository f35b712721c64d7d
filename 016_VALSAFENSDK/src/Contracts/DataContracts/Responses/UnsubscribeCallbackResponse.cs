using System.Runtime.Serialization;

using VALSAFEN.SDK.Contracts.DataContracts.Callbacks;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    /// <summary>
    /// Empty response confirming the unsubscribe call returned.
    /// </summary>
    [DataContract]
    public class UnsubscribeCallbackResponse
    {
    }
}
