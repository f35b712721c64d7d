using VALSAFEN.Contracts.Shared;
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [XmlSerializerFormat]
    [ServiceContract]
    [EndpointIdentifier("RDSS_Paramlist", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IParamlist
    {
        /// <summary>
        /// ReplyAction "*" accepts any reply action from the service.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/GetPhysicalPath", ReplyAction = "*")]
        GetPhysicalPathResult GetPhysicalPath(GetPhysicalPathRequest request);

        [OperationContract(Action = "http://tempuri.org/GetPhyPath")]
        string GetPhyPath(string username, string strRegistryId);



        [OperationContract(Action = "http://tempuri.org/GetDirectUploadUrl", ReplyAction = "*")]
        GetDirectUploadUrlResult GetDirectUploadUrl(GetDirectUploadUrlRequest request);

        [OperationContract(Action = "http://tempuri.org/GetMigrationArtifactUploadUrl", ReplyAction = "*")]
        GetMigrationArtifactUploadUrlResult GetMigrationArtifactUploadUrl(GetMigrationArtifactUploadUrlRequest request);

        [OperationContract(Action = "http://tempuri.org/GetAwsTemporaryCredentials", ReplyAction = "*")]
        GetAwsTemporaryCredentialsResult GetAwsTemporaryCredentials(GetAwsTemporaryCredentialsRequest request);
    }

    /// <summary>
    /// Name and Namespace pin the enum on the wire to the tempuri.org schema.
    /// </summary>
    [DataContract(Namespace = "http://tempuri.org/", Name = "GetDirectUploadUrlResultEnum")]
    public enum GetDirectUploadUrlResultEnum
    {
        [EnumMember]
        Success = 0,

        [EnumMember]
        InvalidInputParameters = 1,

        [EnumMember]
        InvalidUserNameOrPassword = 2,

        [EnumMember]
        UnexpectedError = 3,

        /// <summary>
        /// The name the client reads when the token it sent is refused; not on the wire.
        /// </summary>
        InvalidToken = InvalidUserNameOrPassword
    }

    public enum UploadUrlType
    {
        Regular,
        Resumable
    }


    [DataContract(Namespace = "http://tempuri.org/", Name = "GetPhysicalPathResultEnum")]
    public enum GetPhysicalPathResultEnum
    {
        [EnumMember]
        Success = 0,

        [EnumMember]
        InvalidInputParameters = 1,

        [EnumMember]
        InvalidUserNameOrPassword = 2,

        [EnumMember]
        UnexpectedError = 3,

        /// <summary>
        /// Only this result, beyond the common 0 to 3 codes, reports that storage has too little
        /// free space.
        /// </summary>
        [EnumMember]
        NotEnoughFreeSpaceOnStorage = 4,

        /// <summary>
        /// The storage is in maintenance; the client waits and asks again.
        /// </summary>
        [EnumMember]
        ServerInMaintenanceMode = 5,

        /// <summary>
        /// The name the client reads when the token it sent is refused; not on the wire.
        /// </summary>
        InvalidToken = InvalidUserNameOrPassword
    }
}
