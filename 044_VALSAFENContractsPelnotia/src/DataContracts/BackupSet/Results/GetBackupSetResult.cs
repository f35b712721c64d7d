/*
 * Returns the requested BackupSet together with a MethodResult; BackupSet is optional here, so
 * callers should allow it to be null.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Results
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Business;
    using VALSAFEN.Contracts.Shared;

    [DataContract(Namespace = "vendor.example")]
    public class GetBackupSetResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public BackupSet BackupSet { get; set; }

        [DataMember]
        public MethodResult Result { get; set; }
    }
}
