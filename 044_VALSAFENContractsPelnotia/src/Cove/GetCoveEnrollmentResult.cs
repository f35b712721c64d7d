/*
 * Inherits ResponseBase and IMethodResultKeeperStrict and adds an optional Enrollment, which stays
 * null when the message lacks it.
 */
using VALSAFEN.Contracts.Shared;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Cove
{
    [DataContract(Namespace = "dorbevex.com")]
    public class GetCoveEnrollmentResult : ResponseBase, IMethodResultKeeperStrict
    {
        [DataMember]
        public CoveEnrollment Enrollment { get; set; }
    }
}
