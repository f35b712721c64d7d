using VALSAFEN.Contracts.Shared;
using System.Runtime.Serialization;
using System.ServiceModel;



namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    /// <summary>
    /// The namespace and actions must match the service's v2ws SOAP namespace exactly.
    /// </summary>
    [XmlSerializerFormat]
    [ServiceContract(Namespace = "http://www.archive-host.example/backup/v2ws/")]
   
    [EndpointIdentifier("RDSS_BulkWebMethods", EndpointIdentifierAttribute.SerializerTypes.Default)]
   
    public interface IBulkWebMethods
    {
        [OperationContract(Action = "http://www.archive-host.example/backup/v2ws/deletePackageFile")]
        deletePackage deletePackageFile(
            string argStrUsername,
            string argStrPassword,
            string argStrPathToPackage,
            out string strTraceOut,
            string token);
        /// <summary>
        /// Returns an extractStatus code, with statusMsg giving detail when the code is not
        /// Success.
        /// </summary>
        [OperationContract(Action = "http://www.archive-host.example/backup/v2ws/PreparePackagedFilesForProtection")]
        extractStatus PreparePackagedFilesForProtection(
            string username,
            string password,
            string packagePath,
            long packageByteCount,
            out string statusMsg,
            string token);
    }

    /// <summary>
    /// Name pins the wire enum name; member names travel as text, so the lowercase success must not
    /// be renamed.
    /// </summary>
    [DataContract(Namespace = "http://www.archive-host.example/backup/v2ws/", Name ="deletePackage")]
    public enum deletePackage
    {
        [EnumMember]
        success,
        [EnumMember]
        AuthFailed,
        [EnumMember]
        PackageFileNotFound,
        [EnumMember]
        UndefinedError,

        /// <summary>
        /// The names the client reads for success and AuthFailed; not on the wire.
        /// </summary>
        NoError = success,
        InvalidUser = AuthFailed
    }

    /// <summary>
    /// Codes go from 0 for success through the stages of package handling to 8 for an unknown
    /// error.
    /// </summary>
    [DataContract(Namespace = "http://www.archive-host.example/backup/v2ws/", Name = "extractStatus")]
    public enum extractStatus
    {
        [EnumMember]
        Success = 0, // Обработана удачно
        [EnumMember]
        AuthFailed = 1,  // Не верный логин|пароль
        [EnumMember]
        PackageNotFoundError = 2, // Упаковка не найдена
        [EnumMember]
        PackageSizeError = 3, // Неверный размер
        [EnumMember]
        UnzipPackageError = 4, // Распаковка упаковки не удалась
        [EnumMember]
        DbNotFoundError = 5, // База необходимая для получения информации не найден
        [EnumMember]
        MetadataReadError = 6, // Ошибка при чтении метаданных
        [EnumMember]
        ExtractedFileError = 7, // Ошибка при выносе файлов из упаковки
        [EnumMember]
        UndefinedError = 8 // Неизвестная ошибка
    }
}
