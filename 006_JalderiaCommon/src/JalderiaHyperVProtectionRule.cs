/*
 * Lists item paths to protect, with the target storage id.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaHyperVProtectionRule
	{
		public string[]	itemPath;
		public Guid storageId;
	}
}
