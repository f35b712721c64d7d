/*
 * Pairs a file entry with its hash bytes and gives the hash as hex text through HexHelper.
 */
using VALSAFEN.Client.Core.Helpers;

namespace VALSAFEN.Client.Core.Engine
{
	public class FileEntryHash
	{
		private readonly FileEntry entry;
		private readonly byte[] hash;

		public FileEntryHash(FileEntry entry, byte[] hash)
		{
			this.entry = entry;
			this.hash = hash;
		}

		public static FileEntryHash New(FileEntry entry, byte[] hash) => new FileEntryHash(entry, hash);

		public FileEntry Entry => entry;

		public byte[] Hash => hash;

		/// <summary>
		/// Returns null instead of text when no hash was supplied.
		/// </summary>
		public string HashString => hash != null ? HexHelper.ToHex(hash) : null;
	}
}
