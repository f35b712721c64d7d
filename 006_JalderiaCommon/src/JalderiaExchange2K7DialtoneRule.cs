/*
 * Names a storage group, its system and log folder paths, and a set of combinable dialtone
 * actions.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	[Flags]
	public enum JalderiaExchange2K7DialtoneAction
	{
		None	= 0,
		/// <summary>
		/// Actions combine as bits, so Merge with Swap gives 3.
		/// </summary>
		Merge	= 0x1,
		Swap	= 0x2,
		Remove	= 0x4,
	}
	
	[Serializable]
	public struct JalderiaExchange2K7DialtoneRule
	{
		public string						storageGroupName;
		public string						systemFolderPath;
		public string						logFolderPath;
		public JalderiaExchange2K7DialtoneAction	actions;
	}
}
