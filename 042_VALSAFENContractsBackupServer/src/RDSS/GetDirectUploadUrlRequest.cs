/*
 * Asks for direct upload URLs of a given UploadUrlType for FilesCount files. The user name,
 * password and token come from SecureRequest.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract(Name = "GetDirectUploadUrlRequest", Namespace = "http://tempuri.org/")]
    public class GetDirectUploadUrlRequest : tempuri.org.SecureRequest
    {
        [DataMember(IsRequired = true)]
        public UploadUrlType UploadUrlType { get; set; }

        [DataMember(IsRequired = true)]
        public int FilesCount { get; set; }
    }
}
