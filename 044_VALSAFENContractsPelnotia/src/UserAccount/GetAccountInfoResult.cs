using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
    /// <summary>
    /// Represents result of the MethodBC.GetAccountInfo request 
    /// </summary>
    [DataContract(Namespace = "datavault.example")]
    public class GetAccountInfoResult
    {
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        [DataMember]
        public GetAccountInfoResultEnum Result { get; set; }

        /// <summary>
        /// Gets or sets the server side error message.
        /// </summary>
        /// <value>
        /// The server side error message.
        /// </value>
        [DataMember]
        public string ServerSideErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the account info.
        /// </summary>
        /// <value>
        /// The account info.
        /// </value>
        [DataMember]
        public AccountInfo AccountInfo { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [need pin].
        /// </summary>
        /// <value>
        /// <c>true</c> if [need pin]; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool NeedPin { get; set; }

        /// <summary>
        /// Gets or sets the MFA result.
        /// </summary>
        /// <value>
        /// The MFA result.
        /// </value>
        [DataMember(IsRequired = false)]
        public MfaAuthStateEnum MfaResult { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is isEasyBackup available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is isEasyBackup available; otherwise, <c>false</c>.
        /// </value>
        [DataMember(IsRequired = false)]
        public bool IsEasyBackupAvailable { get; set; }

        /// <summary>
        /// Gets or sets the easybackup state.
        /// </summary>
        /// <value>
        /// The easybackup state.
        /// </value>
        [DataMember(IsRequired = false)]
        public EasyBackupState EasybackupState { get; set; }

        /// <summary>
        /// Gets or sets the enabled features (end-user choices for this account).
        /// </summary>
        /// <value>
        /// The enabled features.
        /// </value>
        [DataMember(IsRequired = false)]
        public EnabledFeatures EnabledFeatures { get; set; }

        /// <summary>
		/// String containing main window title, need to be set after selecting datacenter.
		/// </summary>
        /// <value>If empty, default resource will be used</value>
        [DataMember(IsRequired = false)]
        public string MainWindowTitle { get; set; }
    }
}
