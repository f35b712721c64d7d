#region using

using System;

#endregion

namespace Jalderia.ObjectModel.SibStorage
{
	/// <summary>
	/// Sib Storage info
	/// </summary>
	[Serializable]
	public struct SibStorageInfo
	{
		/// <summary>
		/// Blocks count
		/// </summary>
		public long BlocksInStorage;
		/// <summary>
		/// Blocks size
		/// </summary>
		public long BlocksInStorageSize;
		/// <summary>
		/// Archived block count
		/// </summary>
		public long ArchivedBlockCount;
	}
}
