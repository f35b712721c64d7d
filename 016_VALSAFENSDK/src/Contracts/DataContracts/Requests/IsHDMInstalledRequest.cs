/*
 * Adds no members of its own, so it carries only what its base request defines.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class IsHDMInstalledRequest : RunJobRequest
    {
    }
}
