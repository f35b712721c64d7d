/*
 * Abstract base for job run requests, adding nothing to AuthorizedRequest.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public abstract class RunJobRequest : AuthorizedRequest
    {
    }
}
