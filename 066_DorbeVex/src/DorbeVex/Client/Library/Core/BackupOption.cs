/*
 * Bit flags for a backup's kind and options, combined with bitwise OR; None (zero) means no flag
 * is set.
 */
using System;

namespace DorbeVex.Client.Library.Core
{
	[Flags]
	public enum BackupOption 
	{
		None            = 0,
		IsOnlineBackup	= 1 << 0,
		IsFolder		= 1 << 1,
		IsLiveProtect	= 1 << 2,
		IsImagestream	= 1 << 3,
		/// <summary>
		/// Value 32; bit 4 (16) is unassigned.
		/// </summary>
		IsReupload		= 1 << 5,
        [System.ComponentModel.Description("Exchange")]
        IsMSExchange    = 1 << 6,
        [System.ComponentModel.Description("MS SQL")]
        IsMSSql         = 1 << 7,
	}
}
