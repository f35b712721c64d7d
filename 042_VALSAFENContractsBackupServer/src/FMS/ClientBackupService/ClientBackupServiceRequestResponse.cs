/*
 * Data contracts for getting signed delete URLs for files in private storage and for confirming
 * those deletions by file id. FileId appears both in the entry to delete and in the confirmation,
 * which ties each confirmation back to an entry. The three pointer fields appear in both the get
 * request and its result, so a result's values can be passed into a later request.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.BackupServer.RDSS.tempuri.org;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
	/// <summary>
	/// This type and the others below use the "dorbevex.com" namespace rather than tempuri.org, so
	/// they cannot be swapped with the RDSS types.
	/// </summary>
	[DataContract(Namespace = "dorbevex.com")]
	public class PrivateStorageFileToDelete
	{
		[DataMember(IsRequired = true)]
		public string FileDeleteSignedUrl { get; set; }
		[DataMember(IsRequired = true)]
		public byte[] FileId { get; set; }
	}

	[DataContract(Namespace = "dorbevex.com")]
	public class PrivateStorageFileDeletionConfirmed
	{
		[DataMember(IsRequired = true)]
		public byte[] FileId { get; set; }
	}

	[DataContract(Namespace = "dorbevex.com")]
	public class ConfirmPrivateStorageFileDeletionRequest : DeleteSecureRequest
	{
		[DataMember(IsRequired = true)]
		public PrivateStorageFileDeletionConfirmed[] DeletionResults { get; set; }
	}

	[DataContract(Namespace = "dorbevex.com")]
	public class GetFilesToDeleteOnPrivateStorageRequest : DeleteSecureRequest
	{
		/// <summary>
		/// All three pointers are optional, so a request can leave them out, and deserialization
		/// then leaves any missing one null.
		/// </summary>
		[DataMember(IsRequired = false)]
		public byte[] FilesPointer { get; set; }
		[DataMember(IsRequired = false)]
		public byte[] DeltasPointer { get; set; }
		[DataMember(IsRequired = false)]
		public byte[] SharedFilesPointer { get; set; }
	}

	[DataContract(Namespace = "dorbevex.com")]
	public class ConfirmPrivateStorageFileDeletionResult : IMethodResultKeeperStrict
	{
		/// <summary>
		/// Unlike the other results here, Result is required, so a reply without it fails
		/// deserialization instead of yielding null.
		/// </summary>
		[DataMember(IsRequired = true)]
		public MethodResult Result { get; set; }
	}

	[DataContract(Namespace = "dorbevex.com")]
	public class GetFilesToDeleteOnPrivateStorageResult : IMethodResultKeeperStrict
	{
		[DataMember()]
		public MethodResult Result { get; set; }

		[DataMember()]
		public PrivateStorageFileToDelete[] FilesToDelete { get; set; }

		[DataMember()]
		public byte[] FilesPointer { get; set; }
		[DataMember()]
		public byte[] DeltasPointer { get; set; }
		[DataMember()]
		public byte[] SharedFilesPointer { get; set; }
	}
}
