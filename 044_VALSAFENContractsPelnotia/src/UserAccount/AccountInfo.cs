using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Auth;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount;

/// <summary>
/// Contains information about user account, credentials, backup server details, etc
/// </summary>
[Serializable]
[DataContract]
[XmlType(TypeName = "AccountInfoContract")]
public class AccountInfo
{
    /// <summary>
    /// Every new instance starts with IsMonitored set to true, so a caller that never sets it still
    /// sends true.
    /// </summary>
    public AccountInfo()
    {
        // This default applies only when the constructor runs, so a data-contract deserializer
        // that skips constructors leaves it false when the member is absent.
        IsMonitored = true;
    }

    /// <summary>
    /// Gets or sets the name of the user
    /// </summary>
    [DataMember]
    public string UserName { get; set; }

    /// <summary>
    /// Gets or sets the user's first name
    /// </summary>
    [DataMember]
    public string FirstName { get; set; }

    /// <summary>
    /// Gets or sets the user's email
    /// </summary>
    [DataMember]
    public string Email { get; set; }

    /// <summary>
    /// Gets or sets the user's entity ID
    /// </summary>
    [DataMember]
    public int EntityID { get; set; }

    /// <summary>
    /// Gets or sets the user's customer type
    /// </summary>
    [DataMember]
    public string CustomerTypeCode { get; set; }

    /// <summary>
    /// Gets or sets whether profile is available
    /// </summary>
    [DataMember]
    public bool IsProfileAvailable { get; set; }

    /// <summary>
    /// Gets or sets the user account status
    /// </summary>
    [DataMember]
    public UserAccountStatus AccountStatus { get; set; }

    /// <summary>
    /// Gets or sets the user account type
    /// </summary>
    [DataMember]
    public UserAccountType AccountType { get; set; }

    /// <summary>
    /// Gets or sets the user account trial type
    /// </summary>
    [DataMember]
    public TrialType TrialType { get; set; }

    /// <summary>
    /// Gets the date the account was signed up
    /// </summary>
    [DataMember]
    public DateTime SignupDate { get; set; }

    /// <summary>
    /// Gets the account suspension date
    /// </summary>
    [DataMember]
    public DateTime SuspensionDate { get; set; }

    /// <summary>
    /// Gets or sets the number of remaining trial days
    /// </summary>
    [DataMember]
    public virtual int TrialDays { get; set; }

    /// <summary>
    /// Gets or sets the backup account size in MB
    /// </summary>
    [DataMember]
    public long AccountSizeInMB { get; set; }

    /// <summary>
    /// Gets or sets the normalized account size text
    /// </summary>
    [DataMember]
    public string AccountSizeText { get; set; }

    /// <summary>
    /// Gets or sets the account plan start date
    /// </summary>
    [DataMember]
    public DateTime PlanStartDate { get; set; }

    /// <summary>
    /// Gets or sets the account plan expiration date
    /// </summary>
    [DataMember]
    public DateTime PlanEndDate { get; set; }

    /// <summary>
    /// Gets or sets the account currency code
    /// </summary>
    [DataMember]
    public string CurrencyCode { get; set; }

    /// <summary>
    /// Gets or sets the price in the account currency
    /// </summary>
    [DataMember]
    public decimal Price { get; set; }

    /// <summary>
    /// Gets or sets the account payment frequency
    /// </summary>
    [DataMember]
    public PaymentFrequency PaymentFrequency { get; set; }

    /// <summary>
    /// Gets or sets the account payment start date
    /// </summary>
    [DataMember]
    public DateTime PaymentStartDate { get; set; }

    /// <summary>
    /// Gets or sets the account backup server name
    /// </summary>
    [DataMember]
    public string BackupServerName { get; set; }

    /// <summary>
    /// Gets or sets the backup client license key
    /// </summary>
    [DataMember]
    public string LicenseKey { get; set; }

    /// <summary>
    /// Gets or sets the product type of the backup account
    /// </summary>
    [DataMember]
    public ProductType ProductType { get; set; }

    /// <summary>
    /// Gets or sets the account plan Id
    /// </summary>
    [DataMember]
    public int PaymentPlanId { get; set; }

    /// <summary>
    /// Gets or sets the user entity/organization name
    /// </summary>
    [DataMember]
    public string EntityName { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether account is monitored
    /// </summary>
    [DataMember]
    public bool IsMonitored { get; set; }

    /// <summary>
    /// Gets or sets authentication token
    /// </summary>
    [DataMember]
    public string AuthenticationToken { get; set; }

    /// <summary>
    /// Gets or sets authentication token validation period
    /// </summary>
    [DataMember]
    public long AuthenticationTokenValidForTicks { get; set; }

    /// <summary>
    /// Gets a value that indicates whether the account has the privileges to administrate another accounts
    /// </summary>
    [DataMember]
    public bool IsEntityAdministrator { get; set; }

    /// <summary>
    /// If the account is entity administrator (see <seealso cref="IsEntityAdministrator"/>) 
    /// the application may switch the context to another (administrated) entity. This property returns the
    /// Id of this entity
    /// </summary>
    [DataMember]
    public int? AdministratedEntityId { get; set; }

    /// <summary>
    /// A client friendly name of the administrated entity
    /// </summary>
    [DataMember]
    public string AdministratedEntityName { get; set; }

    /// <summary>
    /// Gets or sets the account used space
    /// </summary>
    [DataMember]
    public long UsedSpace { get; set; }

    /// <summary>
    /// Gets or sets a value if account is subaccount of existent account.
    /// </summary>
    [DataMember]
    public bool IsSubaccount { get; set; }

    /// <summary>
    /// Members from here down have no summary; their meaning rests on the server that fills them
    /// and the client that reads them.
    /// </summary>
    [DataMember]
    public string UploadServerName { get; set; }

    [DataMember]
    public bool AllowUploadOverAccountSize { get; set; }

    /// <summary>
    /// Null for either thread setting means no value was supplied, which is different from zero.
    /// </summary>
    [DataMember]
    public int? ClientThreadsCount { get; set; }
    [DataMember]
    public int? ClientRecoveryThreadLimit { get; set; }

    [DataMember]
    public bool EndGuardEnabled { get; set; }
    [DataMember]
    public bool DeleteBackupDataEnabled { get; set; }

    /// <summary>
    /// Carried on the wire as the enum member; its numeric form is what
    /// AccountSecurityTypeExtender.ToID returns.
    /// </summary>
    [DataMember]
    public AccountSecurityType AccountSecurityType { get; set; }

    [DataMember]
    public int LocaleID { get; set; }

    [DataMember]
    public bool ReplicateUploadedData { get; set; }

    [DataMember]
    public bool AutoUpgradeClientApp { get; set; }

    [DataMember]
    public string PhoneNumber { get; set; }

    [DataMember]
    public bool IsBackupBlockedDueToAccountOverQuota { get; set; }

    [DataMember]
    public string DataCenterCountryCodeIsoA2 { get; set; }

    /// <summary>
    /// Null means no ratio was sent, which is different from a ratio of zero.
    /// </summary>
    [DataMember]
    public double? AccountOverQuotaRatio { get; set; }

    [DataMember]
    public bool IsMfaRequired { get; set; }

    [DataMember]
    public PinTransport MfaPinTransport { get; set; }

    /// <summary>
    /// Marked optional so that a message without this element still deserializes, leaving the value
    /// null.
    /// </summary>
    [DataMember(IsRequired = false)]
    public DateTime? PurgedDate { get; set; }

    /// <summary>
    /// Available storage types
    /// </summary>
    [DataMember]
    public StorageType StorageType { get; set; }

    /// <summary>
    /// Single sing on available for account
    /// </summary>
    [DataMember]
    public bool CanUseSso { get; set; }
}
