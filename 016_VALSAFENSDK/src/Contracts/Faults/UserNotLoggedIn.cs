/*
 * Fault details for calls made without sign-in and for failed calls, where MethodCallFailed
 * carries the message.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Faults
{
    [DataContract]
    public class NotSignedIn
    {
    }

    [DataContract]
    public class MethodCallFailed
    {
        [DataMember]
        public string Message { get; set; }
    }
}
