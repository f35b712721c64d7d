/*
 * Empty fault detail placed in the fault that FaultTools.SdkIsStopped throws.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Faults
{
    [DataContract]
    public class SDKIsStopped
    {
    }
}
