/*
 * Response holding an array of JobSessionContract items, which stays null when the element is
 * absent.
 */
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class GetJobSessionsResponse
    {
        [DataMember]
        public JobSessionContract[] JobSessions { get; set; }
    }
}
