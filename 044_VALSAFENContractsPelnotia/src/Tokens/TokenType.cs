namespace VALSAFEN.Contracts.Pelnotia.Tokens
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Chooses which flow an emailed activation code belongs to. The integer values may be stored or
  /// sent, so keep the existing numbers and add new kinds at the end.
  /// </summary>
  [DataContract]
  public enum TokenType
  {
    /// <summary>
    /// Generally this is to host the Activation code in the email which sent to users on resetting the account password.
    /// </summary>
    [EnumMember]
    ResetPassword = 0,

    /// <summary>
    /// Generally this is to host the Activation code in the email which sent to users on upgrading their their backup account.
    /// </summary>
    [EnumMember]
    UpgradeBackupAccount = 1,

    /// <summary>
    /// Generally this is to host the Activation code in the email which sent to users on asking to authorize a backup account.
    /// </summary>
    [EnumMember]
    Authorization = 2,

    /// <summary>
    /// Generally this is to host the Activation code in the email which sent to users on requesting their confirmation to be managed.
    /// </summary>
    [EnumMember]
    ConfirmManagedStatusForChildEntity = 3,

    /// <summary>
    /// Generally this is to host the Activation code in the email which sent to users on requesting their confirmation to create account.
    /// </summary>
    [EnumMember]
    CreateAccount = 4,

    /// <summary>
    /// Generally this is to host the Activation code in the email which sent to users on resetting the web api account password. WebAPIAccountIdentity is in the request to identify the target web api account.
    /// </summary>
    [EnumMember]
    ResetWebApiPassword = 5,

    /// <summary>
    /// Generally this is to host the Activation code in the email which sent to users on requesting their confirmation to request confirm Av/Mw Partner activity
    /// For now it was built for reports's readOnlyUser, but it has no obligation to be used for only this usage
    /// </summary>
    [EnumMember]
    ConfirmAvgMwPartner = 6,

    /// <summary>
    /// Generally this is to host the Activation code in the email which sent to app users to be able to authorize account with app
    /// </summary>
    [EnumMember]
    AuthorizationForAppUser = 7
  }
}
