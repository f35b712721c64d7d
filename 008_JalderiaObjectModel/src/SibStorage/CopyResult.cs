/*
 * Reports the result of a block copy as a count of copied blocks and their total size.
 */
#region using

using System;
using Jalderia.Common;
using Jalderia.Common.Security;

#endregion

namespace Jalderia.ObjectModel.SibStorage
{
	[Serializable]
	public struct CopyResult
	{
		public long CopyBlocks;
		public ulong CopyBlocksSize;
	}
}
