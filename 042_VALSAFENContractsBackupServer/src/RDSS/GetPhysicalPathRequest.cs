/*
 * Asks the server for a physical path, passing RequiredSpace as a required Int64 alongside the
 * SecureRequest user name, password and token.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract(Name = "GetPhysicalPathRequest", Namespace = "http://tempuri.org/")]
    public class GetPhysicalPathRequest : tempuri.org.SecureRequest
    {
        [DataMember(IsRequired = true)]
        public Int64 RequiredSpace { get; set; }
    }
}
