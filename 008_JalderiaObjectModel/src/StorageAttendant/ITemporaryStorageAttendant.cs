/*
 * Hands out temporary storages, either from a JalderiaStorageInfo passed by ref or by id. The
 * info-based overloads also return an IDisposable and a mount Task through out parameters and need
 * Admin, while TryGetTemporaryStorage needs only Operator.
 */
#region using

using System;
using Jalderia.Common;
using Jalderia.Common.Security;

#endregion

namespace Jalderia.ObjectModel.StorageAttendant
{
	[RemotingShareInterface]
	public interface ITemporaryStorageAttendant 
	{
		[AllowedRole( Permission.Admin )]
		IJalderiaStorage GetTemporaryStorage( ref JalderiaStorageInfo storageInfo, out IDisposable storageDisposable, out Task mountTask );

		[AllowedRole( Permission.Admin )]
		IJalderiaStorage GetTemporaryStorage( ref JalderiaStorageInfo storageInfo, String passPhrase, out IDisposable storageDisposable, out Task mountingTask );

		[AllowedRole( Permission.Admin )]
		IJalderiaStorage GetTemporaryStorage( Guid storageId );

		/// <summary>
		/// Reports through its bool result whether a storage was found, placing it in the out
		/// parameter.
		/// </summary>
		[AllowedRole( Permission.Operator )]
		bool TryGetTemporaryStorage( Guid storageId, out IJalderiaStorage storage );
	}
}
