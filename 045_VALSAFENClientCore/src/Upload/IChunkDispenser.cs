namespace VALSAFEN.Client.Core.Upload
{
    /// <summary>
    /// Adaptive chunk sizing. Each result reports the next chunk size.
    /// </summary>
    public interface IChunkDispenser
    {
        int ChunkSucceed(int length);

        int ChunkFailed();

        int ChunkSize { get; }
        int MaxChunkSize { get; }

        /// <summary>
        /// Copies the dispenser so that each upload can size its chunks on its own.
        /// </summary>
        IChunkDispenser Clone();
    }
}
