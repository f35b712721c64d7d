/*
 * Mutable result holding the path, credential and passphrase for opening a storage. Any field left
 * unset stays null.
 */
using System.Diagnostics.CodeAnalysis;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.StorageAttendant
{
	public class OpenStorageResult
	{
		[SuppressMessage("Microsoft.Security", "CA2105:ArrayFieldsShouldNotBeReadOnly")]
		public string Path;

		[SuppressMessage("Microsoft.Security", "CA2105:ArrayFieldsShouldNotBeReadOnly")]
		public JalderiaCredential Credential;

		[SuppressMessage("Microsoft.Security", "CA2105:ArrayFieldsShouldNotBeReadOnly")]
		public string Passphrase;
	}
}
