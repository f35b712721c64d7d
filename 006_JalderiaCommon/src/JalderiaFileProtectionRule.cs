/*
 * Lists paths and wildcard masks to protect, with the target storage id.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaFileProtectionRule
	{
		public string[]	itemPath;
		public string[]	wildCards;
		public bool		fileSios;
		public Guid		storageId;
	}
}
