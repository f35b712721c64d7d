/*
 * One entry of a folder listing, with name, size and kind; the kind also covers drives and network
 * locations.
 */
using System;

namespace VALSAFEN.Contracts.RemoteControl.ScriptsContracts
{
	public enum FsEntryTypes
	{
		Unknown,
		Folder,
		File,
		Drive,
		Network,
		NetworkPc
	}
	
	public class FileSystemEntry
	{
		public string Name { get; set; }
		public long Size { get; set; }
		public FsEntryTypes Type { get; set; }
	}
}
