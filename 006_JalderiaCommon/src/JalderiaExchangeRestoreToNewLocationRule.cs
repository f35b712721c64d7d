/*
 * Gives a name, two paths and a mailbox-move switch for restoring to a new location.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaExchangeRestoreToNewLocationRule
	{
		public string	name;
		public string	path1;
		public string	path2;
		public bool		enableMoveMailboxesToNewLocation;
	}
}
