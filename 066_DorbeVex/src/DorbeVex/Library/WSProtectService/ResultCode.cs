namespace DorbeVex.Library.WSProtectService {

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3053")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="svc.vendor.example")]
public enum ResultCode {
    
    /// <remarks/>
    Success,
    
    /// <remarks/>
    UnexpectedError,
    
    /// <remarks/>
    InvalidInputParameters,
    
    /// <remarks/>
    InvalidSoapCredentials,
    
    /// <remarks/>
    InvalidSoapCredentialsOrIPAddress,
    
    /// <remarks/>
    UserNotFound,
    
    /// <remarks/>
    InvalidUserPassword,
    
    /// <remarks/>
    PaymentPlanNotFound,
    
    /// <remarks/>
    DatabaseError,
    
    /// <remarks/>
    EntityNotFound,
    
    /// <remarks/>
    UnableGetEntityInfo,
    
    /// <remarks/>
    UnableGetPaymentPlanInfo,
    
    /// <remarks/>
    UserBackupPlanNotFound,
    
    /// <remarks/>
    AccountEntityMismatch,
    
    /// <remarks/>
    InvalidUserNameOrPassword,
    
    /// <remarks/>
    CustomerTypeCodeNotFound,
    
    /// <remarks/>
    InvalidParameterPartnerEntityID,
    
    /// <remarks/>
    InvalidParameterPaymentPlanID,
    
    /// <remarks/>
    InvalidParameterUserName,
    
    /// <remarks/>
    InvalidParameterUserPassword,
    
    /// <remarks/>
    PaymentPlanEntityMismatch,
    
    /// <remarks/>
    ResultCodeNotFound,
    
    /// <remarks/>
    UserAccountAlreadyCanceled,
    
    /// <remarks/>
    PaymentPlanIsNotAllowedForUser,
    
    /// <remarks/>
    AccountHasNoPaymentProfile,
    
    /// <remarks/>
    UserNameAlreadyTaken,
    
    /// <remarks/>
    LicenseKeyCannotBeEmpty,
    
    /// <remarks/>
    LicenseKeyLimitReached,
    
    /// <remarks/>
    AccountIsNotCanceled,
    
    /// <remarks/>
    InvalidFileID,
    
    /// <remarks/>
    RecoverySizeLimitExceeded,
    
    /// <remarks/>
    InvalidShareID,

    /// <remarks/>
    PageSizeExceedsMaxAllowedValue,

    /// <remarks/>
    InvalidFolderPath,
}
}
