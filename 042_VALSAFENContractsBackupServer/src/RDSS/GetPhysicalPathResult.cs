/*
 * Returns a required status enum and an optional physical path. When the path is absent from the
 * message, PhysicalPath stays null.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract(Name = "GetPhysicalPathResult", Namespace = "http://tempuri.org/")]
    public class GetPhysicalPathResult
    {
        [DataMember(IsRequired = true)]
        public GetPhysicalPathResultEnum Result { get; set; }

        [DataMember(IsRequired = false)]
        public string PhysicalPath { get; set; }
    }
}
