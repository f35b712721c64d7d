/*
 * Pairs an account name with its storage configurations; because it has no DataContract
 * attributes, DataContractSerializer serializes every public read-write property.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.AccountService
{
    using System.Collections.Generic;

    public class InternalAccountStorageConfigurations
    {
        public string AccountName { get; set; }

        public List<InternalStorageConfiguration> Configurations { get; set; }
    }
}
