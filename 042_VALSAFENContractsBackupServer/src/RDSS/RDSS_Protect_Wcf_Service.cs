using VALSAFEN.Contracts.Shared;
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [XmlSerializerFormat]
    [ServiceContract(Namespace = "http://www.archive-host.example/protect/")]
    [EndpointIdentifier("RDSS_Protect_Wcf", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IProtectSvc
    {
        [OperationContract(Action = "http://www.archive-host.example/protect/Protect", ReplyAction = "*")]
        ProtectResult Protect(ProtectRequest request);

        [OperationContract(Action = "http://www.archive-host.example/protect/ProtectByHash", ReplyAction = "*")]
        ProtectByHashResult ProtectByHash(ProtectByHashRequest request);
    }

    [DataContract(Namespace = "http://www.archive-host.example/protect/", Name = "ProtectResultEnum")]
    public enum ProtectResultEnum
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

    [DataContract(Namespace = "http://www.archive-host.example/protect/", Name = "ProtectFileStatus")]
    public enum ProtectFileStatus
    {
        [EnumMember]
        Success = 0,

        [EnumMember]
        Error = 1,

        [EnumMember]
        FileNotProperlyUploaded = 2,

        [EnumMember]
        BaselineNotFound = 3,

        /// <summary>
        /// The names the upload plug-ins read (046 CloudPackageBase); not on the wire.
        /// </summary>
        Ok = Success,
        ConfirmationFailed = Error,
        FilesInCloudNotFailed = FileNotProperlyUploaded,
        BaselineFailed = BaselineNotFound
    }

    /// <summary>
    /// Unlike ProtectFileStatus, Error is 0 here, so a default value reads as an error.
    /// </summary>
    [DataContract(Namespace = "http://www.archive-host.example/protect/", Name = "ProtectByHashFileStatus")]
    public enum ProtectByHashFileStatus
    {
        [EnumMember]
        Error = 0,

        [EnumMember]
        Protected = 1,

        [EnumMember]
        Unchanged = 2,

        [EnumMember]
        HashNotFound = 3,

        /// <summary>
        /// The names 066's MetaDataCloud reads; not on the wire. The server already holds the
        /// content (Protected), the file did not change (Unchanged), the file must be uploaded
        /// (HashNotFound).
        /// </summary>
        ToBeBackedUp = Protected,
        NotChanged = Unchanged,
        InProgress = HashNotFound
    }

    /// <summary>
    /// Undefined = 0 is the default when no backup type is set.
    /// </summary>
    [DataContract(Namespace = "http://www.archive-host.example/protect/", Name = "BackupType")]
    public enum BackupType
    {
        [EnumMember] Undefined = 0,
        [EnumMember] FileAndFoldersBackup = 1,
        [EnumMember] AdvancedFoldersBackup = 2,
        [EnumMember] MsSqlServerBackup = 3,
        [EnumMember] ExchangeBackup = 4,
        [EnumMember] BareMetalBackup = 5,

        // Kinds the client sends that have no name above; the server's numbers for them are not
        // known, so they follow on.
        [EnumMember] LotusNotes = 6,
        [EnumMember] Outlook = 7,
        [EnumMember] SystemState = 8,
        [EnumMember] Backup = 9,

        // The client's names for kinds above (not on the wire).
        [System.Xml.Serialization.XmlIgnore] MsSql = MsSqlServerBackup,
        [System.Xml.Serialization.XmlIgnore] Exchange = ExchangeBackup
    }
}
