#region using

using System;
using Jalderia.Common;
using Jalderia.Common.Security;

#endregion

namespace Jalderia.StorageServices
{
	/// <summary>
	/// This object is the factory for CatalogSession objects. It also controls simultaneous access
	/// to the same storage from different backup servers.
	/// </summary>
	public interface IStorageSession : ObjectModel.IClosable, IDisposable
	{
		/// <summary>
		/// Marks the storage session as active, avoiding its automatic closing because of inactivity.
		/// </summary>
		[AllowedRole( Permission.Admin )]
		void Activate( Int32 timeout );

		/// <summary>
		/// Open session with incremental catalog.
		/// 
		/// Storage reader issues command with new catalog id, but then verify the layout stored inside
		/// can successfully merge with  previously created   volume layout.
		/// 
		/// It also allows to scan all previous catalog and verify the consistency 
		/// 
		/// </summary>
		[AllowedRole( Permission.Admin )]
		Guid OpenCatalogSession( Guid catalogId, Int32 timeout );

		/// <summary>
		/// Opens a catalog session, with exclusive access to the catalog.
		/// </summary>
		[AllowedRole( Permission.Admin )]
		Guid OpenExclusiveCatalogSession( Guid catalogId, Int32 timeout );

		[AllowedRole( Permission.Admin )]
		void CloseCatalogSession( Guid catalogSessionId );

		/// <summary>
		/// Each connection belongs to a catalog session and has to be closed with that same session
		/// id.
		/// </summary>
		[AllowedRole( Permission.Admin )]
		Guid CreateFileRwblockConnection( Guid catalogSessionId, Guid streamId );

		[AllowedRole( Permission.Admin )]
		Guid CreateRawFileRwblockConnection( Guid catalogSessionId, Guid streamId, String pathname, bool readOnly );

		/// <summary>
		/// chainLength is an Int32 that appears to limit how many chained increments are opened.
		/// </summary>
		[AllowedRole( Permission.Admin )]
		Guid CreateDiskRwblockConnection( Guid catalogSessionId, Guid streamId, Int32 chainLength, bool forceOpenBitmap );

		/// <summary>
		/// Checks whether the given layout bytes match the stored layout of the stream.
		/// </summary>
		[AllowedRole( Permission.Admin )]
		bool CompareLayout( Byte[] layoutData, Guid catalogSessionId, Guid streamId );

		[AllowedRole( Permission.Admin )]
		void CloseRwblockConnection( Guid catalogSessionId, Guid connectionId );
	}
}
