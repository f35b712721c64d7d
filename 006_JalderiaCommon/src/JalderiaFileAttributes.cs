/*
 * Bit flags for file attributes, on a uint base so that FSSpec's top bit fits.
 */
using System;

namespace Jalderia.Common
{
	[Serializable]
	[Flags]
	public enum JalderiaFileAttributes : uint
	{
		Normal		= 0x0,
        
		ReadOnly	= 0x0001,
		Hidden		= 0x0002,
		System		= 0x0004,
		VolID		= 0x0008,
		Subdir		= 0x0010,
		Archive		= 0x0020,
		Link		= 0x0400,
		Compressed	= 0x0800,
		Encrypted	= 0x4000,
        
		Resident	= 0x40000000,
		FSSpec		= 0x80000000,
		/// <summary>
		/// Directory, Volume and ReparsePoint reuse the bits of Subdir, VolID and Link, so each
		/// pair tests the same.
		/// </summary>
		Directory = Subdir,
		Volume = VolID,
		ReparsePoint = Link,
		Drive = 0x1000,
    }
}
