#region using

using System;
using System.Runtime.InteropServices;

#endregion

namespace Jalderia.ObjectModel.SibStorage
{
	/// <summary>
	/// Represents block stored in SIB storage
	/// </summary>
	[Serializable]
	public struct Block
	{
		/// <summary>
		/// Block id
		/// </summary>
		public BlockId Id;
		/// <summary>
		/// Block data
		/// </summary>
		public byte[] Data;
	}

	/// <summary>
	/// Block identifier type
	/// </summary>
	[Serializable]
	public struct BlockId
	{
		/// <summary>
		/// Id is hash of original data. Now we use sha256; it's 32 bytes long
		/// </summary>
		[MarshalAs( UnmanagedType.ByValArray, SizeConst = 32 )]
		public byte[] Data;
	}

	/// <summary>
	/// Operation result
	/// </summary>
	[Serializable]
	public enum BlockStatus
	{
		/// <summary>
		/// Block is Ok
		/// </summary>
		Ok = 0x00,
		/// <summary>
		/// Block does not exist
		/// </summary>
		NoExists = 0x01,
		/// <summary>
		/// Checksum does not match
		/// </summary>
		IncorrectCheckSum = 0x02,
		/// <summary>
		/// Read error
		/// </summary>
		ReadError = 0x03,
		/// <summary>
		/// Container does not exist
		/// </summary>
		ContainerNoExists = 0x04,
	}
}
