/*
 * Answers a delete request with only a MethodResult; the class implements
 * IMethodResultKeeperStrict.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Results
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using VALSAFEN.Contracts.Shared;

    [DataContract(Namespace = "vendor.example")]
    public class DeleteBackupSetResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }
    }
}
