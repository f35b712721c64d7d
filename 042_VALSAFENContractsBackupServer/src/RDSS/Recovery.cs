/*
 * Describes a file ready for download. It holds the download path, the system and file names, the
 * file and delta ids combined in one string, and a flag for whether the download is a replica. It
 * also holds an array of _RecoveryInfo parts, each with list and delta keys, server and client
 * names, a compression flag, a storage type and its own download URL.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.UserAccount;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
	[DataContract]
	public class Recovery
	{
        [DataMember]
        public string DownLoadPath { get; set; }

		[DataMember]
		public string VSystemName { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string FileIdAndDeltaId { get; set; }

        /// <summary>
        /// Indicates, whether downloaded file is a replica or original one
        /// </summary>
        [DataMember]
        public bool IsReplica { get; set; }

        /// <summary>
        /// AdditionalInfo is an array that stays null when the element is absent from the message.
        /// </summary>
        [DataMember]
        public _RecoveryInfo[] AdditionalInfo { get; set; }
	}

	[DataContract]
	public class _RecoveryInfo
	{
		[DataMember]
		public string VListPK{ get; set; }

		[DataMember] 
		public string DeltaPK{ get; set; }

		[DataMember]
		public string ServerFileName{ get; set; }

		[DataMember]
		public string ClientFileName{ get; set; }

		[DataMember]
		public bool IsCompressed{ get; set; }
		
		[DataMember]
		public StorageType StorageType{ get; set; }

        [DataMember]
        public string DownloadUrl { get; set; }
	}
}
