using System.Collections.Generic;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    /// <summary>
    /// Uses a different namespace from the tempuri.org requests; it must match the service's
    /// declared contract.
    /// </summary>
    [DataContract(Namespace = "http://www.dorbevex.com/v2webservices/")]
    public class GetMetaDataAboutFilesToRecoverByFileNameRequest : tempuri.org.SecureRequest
    {
        [DataMember]
        public List<FileToRecoverInfo> FilesToRecover { get; set; }

        /// <summary>
        /// This flag helps to implement generating direct download urls for files to be recovered.
        /// False meens that normal recovery proccess should be done (By Local, UTF or Express recovery product) via web service methods.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool UseDirectDownloadUrl { get; set; }
    }
}
