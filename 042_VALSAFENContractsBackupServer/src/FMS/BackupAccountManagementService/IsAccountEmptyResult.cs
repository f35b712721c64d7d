/*
 * Answer to the empty-account query, pairing a MethodResult with the emptiness flag.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupAccountManagementService
{
    [DataContract(Name = "IsAccountEmptyResult", Namespace = "filevault.example")]
    public class IsAccountEmptyResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }

        /// <summary>
        /// Required, so the flag is always written, and a reply lacking it fails to deserialize
        /// instead of reading as false.
        /// </summary>
        [DataMember(IsRequired = true)]
        public bool IsEmpty { get; set; }
    }
}
