/*
 * Carries the license key returned from account activation; the member is optional.
 */
using System.Runtime.Serialization;



namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.HpIntegrationService

{
    [DataContract]

    public class AccountActivationResponse

    {

        [DataMember]

        public string LicenseKey { get; set; }

    }
}
