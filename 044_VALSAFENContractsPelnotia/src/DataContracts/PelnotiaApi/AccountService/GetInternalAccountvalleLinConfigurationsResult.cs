/*
 * Returns a list of InternalAccountStorageConfigurations, each pairing an account name with its
 * storage configurations.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.AccountService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetInternalAccountvalleLinConfigurationsResult
    {
        [DataMember]
        public List<InternalAccountStorageConfigurations> Accounts { get; set; }
    }
}
