/*
 * Declares ESX server operations: moving files between streams and datastores, querying events and
 * tasks within an optional time window, and listing, creating and deleting folders, resource pools
 * and other inventory objects on a server. TaskFilterTimeType chooses which task timestamp the
 * window for GetTasks is checked against.
 */
#region using

using System;
using System.Collections.Generic;
using System.IO;
using Jalderia.Common.Security;

#endregion

namespace Jalderia.ObjectModel.VirtualFramework.Esx
{
	/// <summary>
	/// Starts at queuedTime, which is zero and the default value.
	/// </summary>
	public enum TaskFilterTimeType
	{
		queuedTime,
		startedTime,
		completedTime
	}

	public interface IEsxServices
	{
		void UploadFile( String server, Stream stream, String[] datastorePath, String[] remotePath );

		void DownloadFile( String server, String[] datastorePath, String[] remotePath, Stream stream );

		/// <summary>
		/// Either bound of the time window may be null, because both bounds are nullable.
		/// </summary>
		IEnumerable<VsphereEvent> GetEvents( String entityId, DateTime? beginTimeInterval, DateTime? endTimeInterval, String userName );

		/// <summary>
		/// timeType is nullable, so a call can leave out the choice of timestamp.
		/// </summary>
		IEnumerable<VsphereTask> GetTasks( String entityId, DateTime? beginTimeInterval, DateTime? endTimeInterval, TaskFilterTimeType? timeType, String userName );

		IEnumerable<VmFolder> EnumVmFolders( String server, SearchFilter searchFilter );

		IEnumerable<ResourcePool> EnumResourcePools( String server, SearchFilter searchFilter );

		IEnumerable<Datacenter> EnumDatacenters( String server, SearchFilter searchFilter );

		IEnumerable<Host> EnumHosts( String server, SearchFilter searchFilter );

		IEnumerable<Datastore> EnumDatastores( String server, SearchFilter searchFilter );

		/// <summary>
		/// The parent location is given as a sequence of names, not as one string.
		/// </summary>
		VmFolder CreateVmFolder( String server, IEnumerable<String> path, String name );
		
		ResourcePool CreateResourcePool( String server, IEnumerable<String> path, String name );

		/// <summary>
		/// The result is a bool, so a failed delete is reported by the return value.
		/// </summary>
		bool DeleteVmFolder( String server, IEnumerable<String> path );

		bool DeleteResourcePool( String server, IEnumerable<String> path );
	}
}
