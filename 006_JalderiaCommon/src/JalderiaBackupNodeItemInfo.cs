using System;
using System.Collections.Generic;

namespace Jalderia.Common
{
	/// <summary>
	/// Information about backup items if a given TreeNode
	/// </summary>
	[Serializable]
	public class JalderiaBackupNodeItemInfo
	{
		/// <summary>
		/// Public fields are serialized as they are; childItems needs a serializable concrete
		/// collection.
		/// </summary>
		public string name;
		public string text;
		public IDictionary<string, object> tag;
		public int itemCount;
		public IEnumerable<JalderiaBackupNodeItemInfo> childItems;
	}
}
