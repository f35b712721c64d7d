/*
 * Declares a WCF service contract with one operation that records a revenue amount against a
 * message for a user, together with its request and result types. The request's members and the
 * result's outcome are required data members, so a message missing any of them fails
 * deserialization.
 */
using System;

using System.Runtime.Serialization;

using System.ServiceModel;

using VALSAFEN.Contracts.Pelnotia.Entity;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.ClientMessaging
{
    [ServiceContract(Namespace = "vaultcloud.example")]
    [EndpointIdentifier("WebAPI_ClientMessagingService")]
    public interface IClientMessagingAdmin
    {
        [OperationContract]
        AddRevenueResult AddRevenue(AddRevenueRequest request);
    }


    [DataContract(Namespace = "vaultcloud.example")]
    public class AddRevenueRequest
    {
        /// <summary>
        /// IsRequired makes DataContractSerializer throw when this member is absent, rather than
        /// defaulting it to zero or null.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Int32   MessageId     { get; set; }

        [DataMember(IsRequired = true)]
        public String  UserName      { get; set; }

        [DataMember(IsRequired = true)]
        public Decimal RevenueAmount { get; set; }
    }


    [DataContract(Namespace = "vaultcloud.example")]
    public class AddRevenueResult
    {
        [DataMember(IsRequired = true)]
        public AddRevenueResultEnum Result { get; set; }
    }


    public enum AddRevenueResultEnum
    {
        Success          = 0,
        MessageNotFound  = 1
    }
}
