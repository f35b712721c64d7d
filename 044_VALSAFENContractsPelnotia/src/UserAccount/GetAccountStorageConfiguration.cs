using System.Collections.Generic;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
    /// <summary>
    /// Interaction to get account's storage configuration 
    /// </summary>
    [DataContract(Namespace = Common.NamespaceUri)]
    public class GetAccountStorageConfigurationRequest
	{
		/// <summary>
		/// Gets or sets authorization token
		/// </summary>
		[DataMember(IsRequired = true)]
		public string AuthenticationToken { get; set; }
	}

    /// <summary>
    /// Returns a list that can hold more than one storage configuration; IsDefaultStorage marks the
    /// default one.
    /// </summary>
    [DataContract(Namespace = Common.NamespaceUri)]
    public class GetAccountStorageConfigurationResult : IMethodResultKeeperStrict
	{
		/// <summary>
		/// Gets operation result
		/// </summary>
		[DataMember]
		public MethodResult Result { get; set; }

		/// <summary> 
		/// Gets storage configuration
		/// </summary>
		[DataMember]
		public List<AccountStorageConfiguration> Configurations { get; set; }
	}

    /// <summary>
    /// Has no DataContract or DataMember attributes, so the serializer's default rules for plain
    /// types decide which members are sent.
    /// </summary>
    public class AccountStorageConfiguration
    {
        /// <summary>
        /// Storage type
        /// </summary>
        public StorageType StorageType { get; set; }

        /// <summary>
        /// Encrypted storage credentials
        /// </summary>
        public string StorageCredentialsEncrypted { get; set; }

        /// <summary>
        /// Container name
        /// </summary>
        public string ContainerName { get; set; }

        /// <summary>
        /// True if this configuration is default one
        /// </summary>
        public bool IsDefaultStorage { get; set; }
    }
}
