/*
 * Pairs a user name with a number of versions to keep; the count defaults to 0 when absent.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService
{
    using System.Runtime.Serialization;

    [DataContract]
    public class LatestNversionsToKeepForUser
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public int NumberOfVersions { get; set; }
    }
}
