/*
 * Empty request type for the update job; its data comes only from its base request.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class RunUpdateHDMJobRequest : RunJobRequest
    {
    }
}
