/*
 * Enumerates the numeric result codes shared with the service, marked for binary, XML and
 * data-contract serialization, with the XML type placed in a fixed namespace. Codes sit in loose
 * numeric bands with gaps, and the 9000 band holds client-side codes. Alias members after the 9000
 * band reuse earlier values and carry no EnumMember and an XmlIgnore, so the serializers write
 * those values under the first name. DataContract and XML serializers write enum members by name,
 * so renaming a member changes what is exchanged, while the explicit numbers matter wherever code
 * casts to or from int.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace VALSAFEN.Contracts.Shared
{
    [Serializable]
    [XmlType(Namespace = "vaultservice.example")]
    [DataContract]
    public enum ResultCode
    {
        /// <summary>
        /// Zero makes Success the default value, so an unassigned ResultCode field or a freshly
        /// created result reads as Success rather than as an error.
        /// </summary>
        [EnumMember]
        Success = 0,

        [EnumMember]
        UnexpectedError = 1,

        [EnumMember]
        InvalidInputParameters = 2,

        [EnumMember]
        InvalidSoapCredentials = 3,

        [EnumMember]
        InvalidSoapCredentialsOrIPAddress = 4,

        [EnumMember]
        InvalidAuthToken = 5,

        /// <summary>
        /// Numbers jump from 5 to 20, so casting an undeclared int such as 6 gives a ResultCode
        /// with no name for which Enum.IsDefined returns false.
        /// </summary>
        [EnumMember]
        ProcessNotFound = 20,

        [EnumMember]
        UserNotFound = 36,

        [EnumMember]
        InvalidUserPassword = 38,

        [EnumMember]
        NotFound = 50,

        [EnumMember]
        MultipleMatch = 51,

        [EnumMember]
        AlreadyExists = 52,

        [EnumMember]
        ObjectEntityMismatch = 53,

        [EnumMember]
        ObjectIsUsed = 54,

        [EnumMember]
        PaymentPlanNotFound = 74,

        [EnumMember]
        EntityNotFound = 101,

        [EnumMember]
        AccountEntityMismatch = 105,

        [EnumMember]
        InvalidUserNameOrPassword = 150,

        [EnumMember]
        CustomerTypeCodeNotFound = 151,

        [EnumMember]
        InvalidParameterUserName = 502,

        [EnumMember]
        InvalidParameterUserPassword = 503,

        [EnumMember]
        PaymentPlanEntityMismatch = 1000,

        [EnumMember]
        UserAccountAlreadyCanceled = 1020,

        [EnumMember]
        PaymentPlanIsNotAllowedForUser = 1030,

        [EnumMember]
        AccountHasNoPaymentProfile = 1040,

        [EnumMember]
        UserNameAlreadyTaken = 1050,

        [EnumMember]
        LicenseKeyCannotBeEmpty = 1051,

        [EnumMember]
        LicenseKeyLimitReached = 1052,

        [EnumMember]
        TrialPaymentPlanNotFound = 1053,

        [EnumMember]
        AccountIsNotCanceled = 1060,

        [EnumMember]
        InvalidFileID = 3000,

        [EnumMember]
        RecoverySizeLimitExceeded = 3001,

        [EnumMember]
        InvalidShareID = 3010,

        [EnumMember]
        PageSizeExceedsMaxAllowedValue = 3020,

        [EnumMember]
        InvalidFolderPath = 3030,

        [EnumMember]
        InvalidFileVersionID = 3040,

        [EnumMember]
        DefaultSettingsNotFound = 3050,

        [EnumMember]
        DefaultSettingsAlreadyExists = 3051,

        [EnumMember]
        FileTypeNotFound = 3052,

        [EnumMember]
        SchedulerTypeNotFound = 3053,

        [EnumMember]
        TaskActionNotFound = 3054,

        [EnumMember]
        BeginTaskTypeNotFound = 3055,

        [EnumMember]
        FrequencyNotFound = 3056,

        [EnumMember]
        TaskIDNotFound = 3057,

        [EnumMember]
        AccountIsNotActive = 3070,

        [EnumMember]
        FileSizeExceedsAllowedLimit = 3071,

        [EnumMember]
        DuplicateBackupSessionKey = 3072,

        [EnumMember]
        AccountIsSuspended = 3073,

        [EnumMember]
        CanNotCleanupAccount = 3100,

        [EnumMember]
        PartnerLicenseKeyNotFound = 3201,

        [EnumMember]
        PartnerLicenseKeyIsProvisioned = 3202,

        [EnumMember]
        PaymentSystemFail = 3203,

        [EnumMember]
        UserIsEntityAdministrator = 3204,

        [EnumMember]
        UserIsSubaccount = 3205,

        [EnumMember]
        EntityIsCreatedButRequiredLicensesAreNotAssigned = 3300,

        [EnumMember]
        EntityQuotaOutOfRange = 3301,

        [EnumMember]
        EntityNameAlreadyTaken = 3302,

        [EnumMember]
        NotRightEntityType = 3303,

        [EnumMember]
        EntityWrongHierarchy = 3304,

        [EnumMember]
        NoLicensesAreAvailable = 3305,

        [EnumMember]
        NotEnoughLicenses = 3306,

        [EnumMember]
        LicenseAssignmnetViolation = 3307,

        [EnumMember]
        UserAccountIsUltrasafe = 3308,

        /// <summary>
        /// Values are explicit, so this member being listed before 3309 has no effect; reordering
        /// declarations never changes a number.
        /// </summary>
        [EnumMember]
        UserAccountIsUltrasafeMax = 3310,

        [EnumMember]
        EntityExpired = 3309,

        [EnumMember]
        AccountStatusFlowTransitionViolation = 3350,

        [EnumMember]
        EntityStatusFlowTransitionViolation = 3351,

        [EnumMember]
        MidaBexApiError = 3700,

        [EnumMember]
        CannotFindDataCenterForCountry = 3750,

        [EnumMember]
        InvalidAdminUserNameOrPassword = 3760,

        [EnumMember]
        InactiveAdminAccount = 3770,

        [EnumMember]
        AccountIsNotEmpty = 3780,

        [EnumMember]
        InvalidPrivateKeyHash = 3781,

        [EnumMember]
        InvalidEncryptionKeyHash = 3782,

        [EnumMember]
        BackupAccountIsNotCompanyAdmin = 3790,

        [EnumMember]
        AccessToObjectIsDenied = 3800,

        [EnumMember]
        EverSyncApiError = 3850,

        [EnumMember]
        InvalidToken = 4000,

        [EnumMember]
        TokenExpired = 4001,

        [EnumMember]
        TokenAlreadyHandled = 4002,

        [EnumMember]
        CompanyHasFilelockerAccount = 4003,

        [EnumMember]
        MfaIsNotEnabled = 4010,

        [EnumMember]
        MfaInvalidPinCode = 4011,

        [EnumMember]
        MfaDeviceAuthInvalid = 4020,

        [EnumMember]
        MfaAccountConfigurationProblem = 4021,

        [EnumMember]
        MfaServerIsDown = 4022,

        [EnumMember]
        MfaUnexpectedError = 4023,

        [EnumMember]
        CloudApplicationAccountCanceled = 5000,

        [EnumMember]
        CreatingCloudApplicationAccountError = 5001,

        [EnumMember]
        CreatingIcabAccountsIsForbidden = 5002,

        [EnumMember]
        InternalApiCallError = 5010,

        [EnumMember]
        CannotSendEmail = 5020,

        [EnumMember]
        AccountIsLockedBySecurityReason = 5030,

        [EnumMember]
        AccountIsSsoBackupAccount = 5040,

        /// <summary>
        /// Codes the client reads whose server numbers are not known; they take numbers from
        /// 9000 that no server code uses.
        /// </summary>
        [EnumMember]
        AccessDeniedByToken = 9000,

        [EnumMember]
        InvalidPasswordProvided = 9001,

        [EnumMember]
        RemoteServerAccessDenied = 9002,

        [EnumMember]
        InvalidSession = 9003,

        [EnumMember]
        PaymentFailed = 9004,

        /// <summary>
        /// Other names the client uses for codes above; not on the wire, so each value still
        /// travels under its first name.
        /// </summary>
        [XmlIgnore]
        OK = Success,

        /// <summary>
        /// Because OK, Succeeded, NoError and AccountRegistrationSuccess all equal Success,
        /// comparisons between them are true, but ToString on 0 may return any of the names sharing
        /// it.
        /// </summary>
        [XmlIgnore]
        Succeeded = Success,

        [XmlIgnore]
        NoError = Success,

        /// <summary>
        /// Shares 5 with InvalidAuthToken, so checking either name matches the same returned code.
        /// </summary>
        [XmlIgnore]
        InvalidAuthenticationToken = InvalidAuthToken,

        /// <summary>
        /// The encryption-key verify service answers a wrong key hash with this code.
        /// </summary>
        [XmlIgnore]
        UserExist = UserNameAlreadyTaken,

        [XmlIgnore]
        InvalidUsernameOrPassword = InvalidUserNameOrPassword,

        /// <summary>
        /// Names the account creator (010/026) uses.
        /// </summary>
        [XmlIgnore]
        AccountRegistrationSuccess = Success,

        /// <summary>
        /// Shares 1050 with UserNameAlreadyTaken and UserExist, so a switch listing two of these
        /// names as separate cases fails to compile with duplicate case labels.
        /// </summary>
        [XmlIgnore]
        UserAccountAlreadyExists = UserNameAlreadyTaken,

        /// <summary>
        /// Equals 3300, the same value as EntityIsCreatedButRequiredLicensesAreNotAssigned, so
        /// either name can be used in a comparison.
        /// </summary>
        [XmlIgnore]
        FailedToAssignLicenseInSubscription = EntityIsCreatedButRequiredLicensesAreNotAssigned,

        /// <summary>
        /// Equals 3305, the same value as NoLicensesAreAvailable, so a received 3305 matches both
        /// names.
        /// </summary>
        [XmlIgnore]
        FailedToAssignDefaultLicenseToAccount = NoLicensesAreAvailable,
    }
}
