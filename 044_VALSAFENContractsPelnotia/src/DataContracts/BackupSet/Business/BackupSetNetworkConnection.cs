/*
 * Describes one network path listed in BackupSet.NetworkConnections, with optional credentials.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Business
{
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract(Namespace = "vendor.example")]
    public class BackupSetNetworkConnection
    {
        [DataMember]
        public int? ConnectionId { get; set; }

        [DataMember(IsRequired = true)]
        public string Path { get; set; }

        /// <summary>
        /// Only Path is required; the id and both credentials may be absent and then stay null.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Password { get; set; }
    }
}
