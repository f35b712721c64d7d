/*
 * Asks for the storage configurations of several accounts on one backup server; both the list and
 * the server name must be present.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.AccountService
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetInternalAccountvalleLinConfigurationsRequest
    {
        [DataMember(IsRequired = true)]
        public List<string> Accounts { get; set; }

        [DataMember(IsRequired = true)]
        public string BackupServerName { get; set; }
    }
}
