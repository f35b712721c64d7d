/*
 * Reports whether the account is monitored; an absent value reads as false.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.AccountService
{
    using System.Runtime.Serialization;

    [DataContract]
    public class GetMonitoringStatusResponse
    {
        [DataMember]
        public bool IsMonitored { get; set; }
    }
}
