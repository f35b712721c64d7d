/*
 * Defines the activation request sent to the integration service, carrying the user's email and
 * name plus the kind of account to create.
 */
using System.Runtime.Serialization;



namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.HpIntegrationService

{
    [DataContract]

    public class AccountActivationRequest

    {

        [DataMember(IsRequired = true)]

        public string UserEmail { get; set; }



        [DataMember(IsRequired = true)]

        public string UserName { get; set; }



        /// <summary>
        /// Like the other members, this is required, so deserialization fails if the value is
        /// omitted.
        /// </summary>
        [DataMember(IsRequired = true)]

        public ActivationType ActivationType { get; set; }

    }



    [DataContract]

    public enum ActivationType

    {

        [EnumMember]

        CreateTrialAccount,



        [EnumMember]

        CreateCommercialAccount

    }

}
