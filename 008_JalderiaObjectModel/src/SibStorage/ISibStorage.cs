#region using

using System;
using System.Linq;
using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.ObjectModel.DataStorage;

#endregion

namespace Jalderia.ObjectModel.SibStorage
{
	/// <summary>
	/// Maintenance operations kept apart from block put and get, so ISibStorage takes them in
	/// through inheritance.
	/// </summary>
	public interface ISibStorageMaintenance
	{
		/// <summary>
		/// Validates storage blocks
		/// </summary>
		/// <param name="ids">Blocks identifieres</param>
		/// <param name="level">Validation level</param>
		/// <param name="trustedTimeInterval">Trusted time interval</param>
		/// <returns>Validation result</returns>
		ValidationResult[] ValidateBlocks(BlockId[] ids, ValidationLevel level, TimeSpan trustedTimeInterval);
		/// <summary>
		/// Copies objects to current storage from the specified one.
		/// </summary>
		/// <param name="sourceSibStorageComputerId">Source storage id</param>
		/// <param name="ids">Blocks identifieres</param>
		/// <returns>Copying result</returns>
		CopyResult CopyBlocksFrom(Guid sourceSibStorageComputerId, BlockId[] ids);

	}


	/// <summary>
	/// Block ids are hashes of block data, so a block stored twice yields the same id. Members
	/// without AllowedRole carry no role attribute of their own here, unlike the read members that
	/// require Operator.
	/// </summary>
	[RemotingShareInterface]
	public interface ISibStorage : IStorageSpaceProvider, ISibStorageMaintenance
	{
		/// <summary>
		/// Block size fixed on this SIB storage
		/// </summary>
		int BlockSize { [AllowedRole( Permission.Operator )] get; }

		/// <summary>
		/// The trust interval.
		/// </summary>
		[Obsolete( "Trust interval can be set through the JalderiaStorageProperty" )]
		TimeSpan TrustInterval { [AllowedRole( Permission.Operator )] get; }

		/// <summary>
		/// Evaluates range of blocks, containing in this storage
		/// </summary>
		/// <param name="lower">Low boundary id</param>
		/// <param name="upper">Top boundary id</param>
		/// <returns>True on success; otherwise false</returns>
		[AllowedRole( Permission.Operator )]
		bool GetBlockIdRange( out BlockId lower, out BlockId upper );
		/// <summary>
		/// Puts blocks to SIB storage
		/// </summary>
		/// <param name="blocks">Blocks</param>
		void PutBlocks( Block[] blocks );
		/// <summary>
		/// Gets boocks from SIB storage
		/// </summary>
		/// <param name="ids">Blocks identifieres</param>
		/// <returns>Blocks</returns>
		[AllowedRole( Permission.Operator )]
		Block[] GetBlocks( BlockId[] ids );

		/// <summary>
		/// Checks whether the blocks are in the storage.
		/// </summary>
		/// <returns>Returns True if block is present and correct. Otherwise, false.</returns>
		bool[] CheckBlocks( BlockId[] ids );

		/// <summary>
		/// Returns the info of the SIB storage
		/// </summary>
		[AllowedRole( Permission.Operator )]
		SibStorageInfo GetInfo();


	}
}
