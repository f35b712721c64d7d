/*
 * Names the account whose monitoring status is requested; the name is optional.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.AccountService
{
    using System.Runtime.Serialization;

    [DataContract]
    public class GetMonitoringStatusRequest
    {
        [DataMember]
        public string AccountName { get; set; }
    }
}
