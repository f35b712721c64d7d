/*
 * Holds the new locations for configuration and virtual disk files on restore.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaHyperVRestoreToNewLocationRule
	{
		public string	NewConfigLocation;
		public string	NewVhdLocation;
	}
}
