/*
 * Returns a BackupSet alongside the MethodResult of a set request; unlike in the request, the set
 * is optional here and may come back null.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Results
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Business;
    using VALSAFEN.Contracts.Shared;

    [DataContract(Namespace = "vendor.example")]
    public class SetBackupSetResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public BackupSet BackupSet { get; set; }

        [DataMember]
        public MethodResult Result { get; set; }
    }
}
