using VALSAFEN.Client.Core.Engines;

namespace DorbeVex.Client.Library.Core.Backup
{
    /// <summary>
    /// Transfers upload bytes and reports position.
    /// </summary>
    public interface ITransferChannel
    {
        string Name { get; }

        /// <summary>
        /// Returns position.
        /// </summary>
        Position GetPosition();

        /// <summary>
        /// Updates only last file(!) in package, updates uploaded partially package.
        /// </summary>
        /// <param name="bytes">Bytes to send</param>
        /// <param name="offset">Offset from file begin</param>
        /// <param name="isLast">Finalize session</param>
        Position Transfer(byte[] bytes, long offset, bool isLast);
        /// <summary>
        /// False means the channel should not be used for further transfers.
        /// </summary>
        bool IsValid { get; }
    }
}
