/*
 * Scan answer in which Infected tells whether the file is infected and InfectionName carries the
 * detected name.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class IsFileInfectedResponse
    {
        [DataMember]
        public bool Infected { get; set; }

        [DataMember]
        public string InfectionName { get; set; }
    }
}
