// The result codes of the client service (ResultCode of its WSDL, beside Reference.cs), which the
// first commit does not hold: the codes the server's VALSAFEN.Contracts.Shared.ResultCode answers.
namespace CalnoNo.WSClientService
{
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="filevault.example")]
    public enum ResultCode
    {
        
        Success = 0,
        
        UnexpectedError = 1,
        
        InvalidInputParameters = 2,
        
        InvalidSoapCredentials = 3,
        
        InvalidSoapCredentialsOrIPAddress = 4,
        
        InvalidAuthToken = 5,
        
        ProcessNotFound = 20,
        
        UserNotFound = 36,
        
        InvalidUserPassword = 38,
        
        NotFound = 50,
        
        MultipleMatch = 51,
        
        AlreadyExists = 52,
        
        ObjectEntityMismatch = 53,
        
        ObjectIsUsed = 54,
        
        PaymentPlanNotFound = 74,
        
        EntityNotFound = 101,
        
        AccountEntityMismatch = 105,
        
        InvalidUserNameOrPassword = 150,
        
        CustomerTypeCodeNotFound = 151,
        
        InvalidParameterUserName = 502,
        
        InvalidParameterUserPassword = 503,
        
        PaymentPlanEntityMismatch = 1000,
        
        UserAccountAlreadyCanceled = 1020,
        
        PaymentPlanIsNotAllowedForUser = 1030,
        
        AccountHasNoPaymentProfile = 1040,
        
        UserNameAlreadyTaken = 1050,
        
        LicenseKeyCannotBeEmpty = 1051,
        
        LicenseKeyLimitReached = 1052,
        
        TrialPaymentPlanNotFound = 1053,
        
        AccountIsNotCanceled = 1060,
        
        InvalidFileID = 3000,
        
        RecoverySizeLimitExceeded = 3001,
        
        InvalidShareID = 3010,
        
        PageSizeExceedsMaxAllowedValue = 3020,
        
        InvalidFolderPath = 3030,
        
        InvalidFileVersionID = 3040,
        
        DefaultSettingsNotFound = 3050,
        
        DefaultSettingsAlreadyExists = 3051,
        
        FileTypeNotFound = 3052,
        
        SchedulerTypeNotFound = 3053,
        
        TaskActionNotFound = 3054,
        
        BeginTaskTypeNotFound = 3055,
        
        FrequencyNotFound = 3056,
        
        TaskIDNotFound = 3057,
        
        AccountIsNotActive = 3070,
        
        FileSizeExceedsAllowedLimit = 3071,
        
        DuplicateBackupSessionKey = 3072,
        
        AccountIsSuspended = 3073,
        
        CanNotCleanupAccount = 3100,
        
        PartnerLicenseKeyNotFound = 3201,
        
        PartnerLicenseKeyIsProvisioned = 3202,
        
        PaymentSystemFail = 3203,
        
        UserIsEntityAdministrator = 3204,
        
        UserIsSubaccount = 3205,
        
        EntityIsCreatedButRequiredLicensesAreNotAssigned = 3300,
        
        EntityQuotaOutOfRange = 3301,
        
        EntityNameAlreadyTaken = 3302,
        
        NotRightEntityType = 3303,
        
        EntityWrongHierarchy = 3304,
        
        NoLicensesAreAvailable = 3305,
        
        NotEnoughLicenses = 3306,
        
        LicenseAssignmnetViolation = 3307,
        
        UserAccountIsUltrasafe = 3308,
        
        UserAccountIsUltrasafeMax = 3310,
        
        EntityExpired = 3309,
        
        AccountStatusFlowTransitionViolation = 3350,
        
        EntityStatusFlowTransitionViolation = 3351,
        
        MidaBexApiError = 3700,
        
        CannotFindDataCenterForCountry = 3750,
        
        InvalidAdminUserNameOrPassword = 3760,
        
        InactiveAdminAccount = 3770,
        
        AccountIsNotEmpty = 3780,
        
        InvalidPrivateKeyHash = 3781,
        
        InvalidEncryptionKeyHash = 3782,
        
        BackupAccountIsNotCompanyAdmin = 3790,
        
        AccessToObjectIsDenied = 3800,
        
        EverSyncApiError = 3850,
        
        InvalidToken = 4000,
        
        TokenExpired = 4001,
        
        TokenAlreadyHandled = 4002,
        
        CompanyHasFilelockerAccount = 4003,
        
        MfaIsNotEnabled = 4010,
        
        MfaInvalidPinCode = 4011,
        
        MfaDeviceAuthInvalid = 4020,
        
        MfaAccountConfigurationProblem = 4021,
        
        MfaServerIsDown = 4022,
        
        MfaUnexpectedError = 4023,
        
        CloudApplicationAccountCanceled = 5000,
        
        CreatingCloudApplicationAccountError = 5001,
        
        CreatingIcabAccountsIsForbidden = 5002,
        
        InternalApiCallError = 5010,
        
        CannotSendEmail = 5020,
        
        AccountIsLockedBySecurityReason = 5030,
        
        AccountIsSsoBackupAccount = 5040,
        
        AccessDeniedByToken = 9000,
        
        InvalidPasswordProvided = 9001,
        
        RemoteServerAccessDenied = 9002,
        
        InvalidSession = 9003,
        
        PaymentFailed = 9004,
    }
}
