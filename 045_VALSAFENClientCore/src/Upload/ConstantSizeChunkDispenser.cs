/*
 * Dispenses chunks of one fixed size, by default 1,048,576 bytes. A success returns 1 and a
 * failure returns 0, and neither changes the size.
 */
namespace VALSAFEN.Client.Core.Upload
{
    public class ConstantSizeChunkDispenser : IChunkDispenser
    {
        private readonly int chunkSize;
        public ConstantSizeChunkDispenser(int chunkSize = 1048576) //1MiB
        {
            this.chunkSize = chunkSize;
        }
        public virtual int ChunkSucceed(int length)
        {
            return Succeeds;
        }

        public int ChunkFailed()
        {
            return 0;
        }

        public int ChunkSize { get { return chunkSize; } }
        public int Succeeds { get { return 1; } }
        public int MaxChunkSize { get { return chunkSize; } }

        /// <summary>
        /// The chunk size is the only state, so the copy is complete.
        /// </summary>
        public IChunkDispenser Clone()
        {
            return new ConstantSizeChunkDispenser(this.chunkSize);
        }
    }
}
