/*
 * Declares the main client-facing WCF service contract and the sort and result enums its
 * operations use. Operations come in two styles. Older ones pass user name, password and other
 * fields as separate parameters and return extra data through out parameters beside a ResultCode
 * or MethodResult. Later ones take a single request object and return a single result object. Each
 * operation fixes its SOAP Action under dorbevex.com, so renaming a C# method leaves the name on
 * the wire unchanged.
 */
namespace VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService
{
  using ApplicationUser;

  using BackupPolicy;

  using Shared;

  using System;
  using System.Collections.Generic;
  using System.Runtime.Serialization;
  using System.ServiceModel;

  using DataContracts.BackupSet.Requests;
  using DataContracts.BackupSet.Results;
  using DataContracts.BareMetal.Requests;
  using DataContracts.BareMetal.Results;
  using DataContracts.Ransomware.Requests;
  using DataContracts.Ransomware.Results;
  using Device;
  using DataContracts.Mfa;
  using DataContracts.UserAccount;

  using ImageStream;

  using Tokens;

  using UserAccount;

  /// <summary>
  /// XmlSerializerFormat makes XmlSerializer, not the data-contract serializer, build these
  /// messages, so DataMember and EnumMember on the types used here do not shape the XML, and enum
  /// members are written by name.
  /// </summary>
  [XmlSerializerFormat]
  [ServiceContract(Namespace = "dorbevex.com")]
  [EndpointIdentifier(
    "WebAPI_ClientService",
    EndpointIdentifierAttribute.SerializerTypes.XmlSerializer
  )]
  public interface IClientService
  {
    #region Obsolete methods (preserved only to support the earlier versions of this API for some time)

    /// <summary>
    /// Kept for earlier clients of this API; the used space comes back in the out parameter, which
    /// a WCF client receives as an extra response element next to the ResultCode.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/GetAccountUsedSpace")]
    ResultCode GetAccountUsedSpace(string userName, string password, out long usedSpaceInKB);

    #endregion


    #region Actual / current methods of this WEB API

    /// <summary>
    /// Under XmlSerializer each parameter becomes its own body element named after it, in declared
    /// order, so renaming or reordering these parameters changes the message existing callers send.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/CreateTrialAccount")]
    MethodResult CreateTrialAccount(
      string firstName,
      string userName,
      string password,
      string email,
      string customerTypeCode,
      bool isUltraSafe,
      string secretQuestion,
      string answer,
      string referralCode,
      string phoneNumber
    );

    /// <summary>
    /// Both out values, the account status and the backup server name, return in the same response
    /// as the ResultCode, so one call gives the client both.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/Authenticate")]
    ResultCode Authenticate(string userName, string password, out UserAccountStatus accountStatus, out string backupServerName);

    [OperationContract(Action = "dorbevex.com/GetAccountInfo")]
    GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest request);

    /// <summary>
    /// Needs a serverName as well as the credentials; the systems arrive through the out array,
    /// while MethodResult is the return value.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/GetAccountSystems")]
    MethodResult GetAccountSystems(string userName, string password, string serverName, out SystemInfo[] systems);

    /// <summary>
    /// Paged listing: startIndex and pageSize pick one page and totalCount reports the full count,
    /// so a client can tell when it has read everything; the order is set with the SortField and
    /// SortDirection enums declared below.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/GetAccountFilesAndFolders")]
    MethodResult GetAccountFilesAndFolders(
      string userName,
      string password,
      string serverName,
      string systemName,
      string path,
      SortField sortField,
      SortDirection sortDirection,
      int startIndex,
      int pageSize,
      out int totalCount,
      out FileInfo[] items
    );

    /// <summary>
    /// Addresses a file by its numeric fileID rather than by system and path, unlike the listing
    /// and search calls.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/GetFileVersions")]
    MethodResult GetFileVersions(string userName, string password, string serverName, long fileID, out FileVersion[] fileVersions);

    /// <summary>
    /// The size and date bounds are nullable, so either end of each range can be sent as null; the
    /// sort and paging parameters are the same as in GetAccountFilesAndFolders.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/SearchFilesEx")]
    MethodResult SearchFilesEx(
      string userName,
      string password,
      string serverName,
      string systemName,
      string path,
      bool searchInSubfolders,
      string fileName,
      string fileType,
      string fileExtensions,
      long? fileSizeInKbFrom,
      long? fileSizeInKbTo,
      DateTime? backupDateFrom,
      DateTime? backupDateTo,
      SortField sortField,
      SortDirection sortDirection,
      int startIndex,
      int pageSize,
      out int totalCount,
      out FileInfo[] items
    );

    [OperationContract(Action = "dorbevex.com/GetAccountInfoFast")]
    GetAccountInfoFastResult GetAccountInfoFast(GetAccountInfoFastRequest request);

    /// <summary>
    /// Takes the current password beside the new one, like the other credential-based calls here.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/ChangeAccountPassword")]
    MethodResult ChangeAccountPassword(string userName, string password, string newPassword);

    [OperationContract(Action = "dorbevex.com/GetAccountLicenses")]
    GetAccountLicensesResult GetAccountLicenses(GetAccountLicensesRequest request);

    [OperationContract(Action = "dorbevex.com/CreateAccount")]
    CreateAccountResult CreateAccount(CreateAccountRequest request);

    [OperationContract(Action = "dorbevex.com/GetApplicationUserInfo")]
    GetApplicationUserResponse GetApplicationUserInfo(string username, string password, string authenticationToken, GetAppUserAdditionalParameters additionalParameters);

    [OperationContract(Action = "dorbevex.com/ValidateMonitoredUsernameByAuthToken")]
    bool ValidateMonitoredUsernameByAuthToken(string authenticationToken, string username);

    /// <summary>
    /// Batch form of the single-name check above: instead of one bool it answers with a list of
    /// string-to-bool pairs for the names sent.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/ValidateMonitoredUsernamesByAuthToken")]
    List<KeyValuePair<string, bool>> ValidateMonitoredUsernamesByAuthToken(string authenticationToken, List<string> usernames);

    [OperationContract(Action = "dorbevex.com/ValidateMonitoredEntitiesByAuthToken")]
    MonitoredEntitiesValidationResponse ValidateMonitoredEntitiesByAuthToken(MonitoredEntitiesValidationRequest request);

    /// <summary>
    /// Its request is a wrapped message contract, so its nine fields arrive as children of an
    /// AddProductActivation element in Order 1 to 9; both types are reached through the
    /// ProductActivation namespace prefix.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/AddProductActivation")]
    ProductActivation.AddProductActivationResult AddProductActivation(ProductActivation.AddProductActivationRequest request);

    [OperationContract(Action = "dorbevex.com/GetTrialPlanByCTC")]
    GetTrialPlanByCTCResult GetTrialPlanByCTC(GetTrialPlanByCTCRequest request);

    [OperationContract(Action = "dorbevex.com/GetBackupPolicyForAccount")]
    GetBackupPolicyResponse GetBackupPolicyForAccount(string accountName, string password, string systemName);

    [OperationContract(Action = "dorbevex.com/UpgradeAccountToAdmin")]
    ResultCode UpgradeAccountToAdmin(string username, string password);

    [OperationContract(Action = "dorbevex.com/CreateAndSendResetPasswordLink")]
    CreateAndSendResetPasswordLinkResult CreateAndSendResetPasswordLink(CreateAndSendResetPasswordLinkRequest request);

    [OperationContract(Action = "dorbevex.com/ResetPassword")]
    ResetPasswordResult ResetPassword(ResetPasswordRequest request);

    [OperationContract(Action = "dorbevex.com/IsActivationCodeValid")]
    IsTokenValidResult IsActivationCodeValid(IsTokenValidRequest request);

    [OperationContract(Action = "dorbevex.com/GetAccountPasswordAsAdmin")]
    GetAccountPasswordAsAdminResult GetAccountPasswordAsAdmin(GetAccountPasswordAsAdminRequest request);

    [OperationContract(Action = "dorbevex.com/CreateAccountByToken")]
    CreateAccountByTokenResult CreateAccountByToken(CreateAccountByTokenRequest createAccountByTokenRequest);

    [OperationContract(Action = "dorbevex.com/GetPasswordByToken")]
    GetPasswordByTokenResult GetPasswordByToken(GetPasswordByTokenRequest getPasswordByTokenRequest);

    [OperationContract(Action = "dorbevex.com/AssignPolicy")]
    AssignPolicyResult AssignPolicy(AssignPolicyRequest assignPolicyRequest);

    [OperationContract(Action = "dorbevex.com/ChangeAccountSecurityType")]
    ChangeAccountSecurityTypeResult ChangeAccountSecurityType(ChangeAccountSecurityTypeRequest request);

    [OperationContract(Action = "dorbevex.com/VerifyPrivateKey")]
    VerifyPrivateKeyResult VerifyPrivateKey(VerifyPrivateKeyRequest request);

    [OperationContract(Action = "dorbevex.com/GetAuthenticationToken")]
    GetAuthenticationTokenResult GetAuthenticationToken(GetAuthenticationTokenRequest request);

    // Called by 045's EntityPathProvider and CoveEnrollmentProvider.
    [OperationContract(Action = "dorbevex.com/GetEntityPath")]
    VALSAFEN.Contracts.Pelnotia.Entity.GetEntityPathResult GetEntityPath(VALSAFEN.Contracts.Pelnotia.Entity.GetEntityPathRequest request);

    /// <summary>
    /// Uses fully qualified type names, as GetEntityPath above does, so the Cove and Entity
    /// namespaces need no using directive.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/GetCoveEnrollment")]
    VALSAFEN.Contracts.Pelnotia.Cove.GetCoveEnrollmentResult GetCoveEnrollment(VALSAFEN.Contracts.Pelnotia.Cove.GetCoveEnrollmentRequest request);

    [OperationContract(Action = "dorbevex.com/ChangeEasybackupState")]
    ChangeEasybackupStateResponse ChangeEasybackupState(ChangeEasybackupStateRequest request);

    [OperationContract(Action = "dorbevex.com/GetBackupAccountSettings")]
    GetBackupAccountSettingsResult GetBackupAccountSettings(GetBackupAccountSettingsRequest request);

    [OperationContract(Action = "dorbevex.com/GetImageStreamSettings")]
    GetImageStreamSettingsResult GetImageStreamSettings(GetImageStreamSettingsRequest request);

    [OperationContract(Action = "dorbevex.com/SetImageStreamSettings")]
    SetImageStreamSettingsResult SetImageStreamSettings(SetImageStreamSettingsRequest request);

    [OperationContract(Action = "dorbevex.com/GetBareMetalSettings")]
    GetBareMetalSettingsResult GetBareMetalSettings(GetBareMetalSettingsRequest request);

    [OperationContract(Action = "dorbevex.com/GetRansomwareSettings")]
    GetRansomwareSettingsResult GetRansomwareSettings(GetRansomwareSettingsRequest request);

    [OperationContract(Action = "dorbevex.com/GetMigrationKey")]
    Migration.GetMigrationKeyResult GetMigrationKey(Migration.GetMigrationKeyRequest request);

    [OperationContract(Action = "dorbevex.com/SetBareMetalSettings")]
    SetBareMetalSettingsResult SetBareMetalSettings(SetBareMetalSettingsRequest request);

    [OperationContract(Action = "dorbevex.com/SetBackupSet")]
    SetBackupSetResult SetBackupSet(SetBackupSetRequest request);

    [OperationContract(Action = "dorbevex.com/GetBackupSet")]
    GetBackupSetResult GetBackupSet(GetBackupSetRequest request);

    /// <summary>
    /// The method and Action say DeepDelete, while the request and result types are named
    /// DeleteBackupSet.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/DeepDeleteBackupSet")]
    DeleteBackupSetResult DeepDeleteBackupSet(DeleteBackupSetRequest request);

    [OperationContract(Action = "dorbevex.com/RequestPin")]
    RequestPinResult RequestPin(RequestPinRequest request);

    [OperationContract(Action = "dorbevex.com/GetApplicationUserInfoFast")]
    GetApplicationUserInfoFastResult GetApplicationUserInfoFast(GetApplicationUserInfoFastRequest request);

    [OperationContract(Action = "dorbevex.com/ResolveUrl")]
    ResolveUrlResult ResolveUrl(ResolveUrlRequest request);

    [OperationContract(Action = "dorbevex.com/ResolveUpdateChannelUrl")]
    ResolveUpdateChannelUrlResult ResolveUpdateChannelUrl(ResolveUpdateChannelRequest request);

    [OperationContract(Action = "dorbevex.com/VerifyEncryptionKey")]
    VerifyEncryptionKeyResult VerifyEncryptionKey(VerifyEncryptionKeyRequest request);

    [OperationContract(Action = "dorbevex.com/GetAccountStorageConfiguration")]
    GetAccountStorageConfigurationResult GetAccountStorageConfiguration(GetAccountStorageConfigurationRequest request);

    [OperationContract(Action = "dorbevex.com/GetDeviceSettings")]
    GetDeviceSettingsResult GetDeviceSettings(GetDeviceSettingsRequest request);

    #endregion
  }

  #region Enums

  /// <summary>
  /// Sort keys for the listing and search calls; with no DataContract attributes they rely on
  /// XmlSerializer, which writes the member name, so renaming one changes the XML.
  /// </summary>
  public enum SortField
  {
    Name = 0,
    Size = 1,
    BackupDate = 2
  }

  /// <summary>
  /// Sort order for the same calls; like SortField, it travels by member name.
  /// </summary>
  public enum SortDirection
  {
    Ascending = 0,
    Descending = 1
  }

  /// <summary>
  /// Result codes for monitored-entity checks; XmlSerializer does not read its DataContract and
  /// EnumMember attributes, so the member names themselves go on the wire.
  /// </summary>
  [DataContract(Namespace = "dorbevex.com")]
  public enum MonitoredEntitiesValidationResult
  {
    [EnumMember]
    Success = 0,

    [EnumMember]
    InvalidInputParameters = 1,

    [EnumMember]
    InvalidUserNameOrPassword = 2,

    /// <summary>
    /// UnexpectedError is 3 here, as in GetAccountInfoResultEnum, rather than the 99 the password
    /// result enums use.
    /// </summary>
    [EnumMember]
    UnexpectedError = 3,
  }
  #endregion
}
