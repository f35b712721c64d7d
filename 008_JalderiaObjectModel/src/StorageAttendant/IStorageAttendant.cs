/*
 * Sets out the remotely shared contract for working with registered storages: getting a storage
 * and its mount, building location addresses, finding storages under a path, checking licence and
 * metadata version, capturing a storage for a task, and starting integrity check, archiving and
 * retention work, each returning a TaskId. Most members carry an AllowedRole attribute, with
 * RemountStorage the only one needing Admin and the rest needing Operator.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.ObjectModel.DataStorage;
using Jalderia.ObjectModel.StorageServices;

#endregion

namespace Jalderia.ObjectModel.StorageAttendant
{
	/// <summary>
	/// Describes interage of storage attendant
	/// </summary>
	[RemotingShareInterface]
	public interface IStorageAttendant
	{
		/// <summary>
		/// Obtains storage, and starts mounting process if it is mountable
		/// </summary>
		/// <param name="storageId">Storage identifier</param>
		/// <returns>Storage accessor</returns>
		[AllowedRole( Permission.Operator )]
		IJalderiaStorage GetStorage( Guid storageId );

		/// <summary>
		/// Overload that also returns, through mountingTask, the Task a caller can use to follow
		/// the mount of the storage.
		/// </summary>
		[AllowedRole( Permission.Operator )]
		IJalderiaStorage GetStorage( Guid storageId, out Task mountingTask );

		/// <summary>
		/// Remounts storage
		/// </summary>
		/// <param name="storageId">Storage identifier</param>
		[AllowedRole( Permission.Admin )]
		Task RemountStorage( Guid storageId );

		/// <summary>
		/// Returns an address builder for the given medium type, set up from the properties
		/// Hashtable.
		/// </summary>
		[AllowedRole( Permission.Operator )]
		IJalderiaLocationAddressBuilder GetStorageAddressBuilder( JalderiaStorageMediumType type, Hashtable properties );

		/// <summary>
		/// Same builder request with a JalderiaCredential added.
		/// </summary>
		[AllowedRole( Permission.Operator )]
		IJalderiaLocationAddressBuilder GetStorageAddressBuilder( JalderiaStorageMediumType type, Hashtable properties, JalderiaCredential credential );

		/// <summary>
		/// Looks for storage locations of the medium type under path, searching below it when
		/// recursive is true.
		/// </summary>
		[AllowedRole( Permission.Operator )]
		IEnumerable<StorageLocation> LocateStorage( JalderiaStorageMediumType mediumType, string path, bool recursive, Hashtable properties );

		/// <summary>
		/// Same search with a JalderiaCredential added.
		/// </summary>
		[AllowedRole( Permission.Operator )]
		IEnumerable<StorageLocation> LocateStorage( JalderiaStorageMediumType mediumType, string path, bool recursive, Hashtable properties, JalderiaCredential credential );

		[AllowedRole( Permission.Operator )]
		void ValidateStorageLicence( IJalderiaStorage storage );

		[AllowedRole( Permission.Operator )]
		void ValidateMetadataVersion( object versionedData );

		/// <summary>
		/// Takes a storage id and a task id and returns an OpenStorageResult; unlike the lookups
		/// above it has no AllowedRole attribute.
		/// </summary>
		OpenStorageResult CaptureStorage( Guid storageId, Guid taskId );
		/// <summary>
		/// Holds the IStorageSessionCallback whose two methods report corrupted and completed
		/// sessions.
		/// </summary>
		IStorageSessionCallback StorageEventsCallback { get; set; }
		
		//Storage operation launching with task
		TaskId LaunchCheckIntegrity( String policyName, Guid storageId, Guid catalogId, Guid[] sessionIds, CheckIntegrityMode checkIntegrityMode );
		/// <summary>
		/// Overload that adds useHash to the check integrity launch.
		/// </summary>
		TaskId LaunchCheckIntegrity( String policyName, Guid storageId, Guid catalogId, Guid[] sessionIds, CheckIntegrityMode checkIntegrityMode, bool useHash );
		/// <summary>
		/// The session is given both by id and by its JalderiaDataSessionInfo.
		/// </summary>
		TaskId LaunchArchiving( Guid storageId, Guid catalogId, Guid sessionId, JalderiaDataSessionInfo sessionInfo );
		TaskId LaunchRetention( Guid storageId, Guid catalogId, Guid sessionId );

		//Storage source description
		bool GetArchivingPolicyAndRule( Guid storageId, Guid catalogId, out JalderiaPolicyInfo archivingPolicy, out JalderiaArchiveStorageRule archvingRule );

	}
}
