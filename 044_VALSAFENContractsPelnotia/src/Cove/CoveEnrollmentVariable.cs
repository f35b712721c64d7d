/*
 * Name/value pair listed in CoveEnrollment.AdditionalVariables; deserialization fails when either
 * member is missing.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Cove
{
    [DataContract(Namespace = "dorbevex.com")]
    public class CoveEnrollmentVariable
    {
        [DataMember(IsRequired = true)]
        public string Name { get; set; }
        [DataMember(IsRequired = true)]
        public string Value { get; set; }
    }
}
