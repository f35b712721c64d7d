using System.Collections.Concurrent;
using System.Threading;
using VALSAFEN.Client.Core.Upload;

namespace VALSAFEN.Client.Core.Engine.Chunks
{
    /// <summary>
    /// Packs small files into chunks of the dispenser's size for the packet uploads. A chunk is
    /// handed out when the next file does not fit any more, and the last one on Quit; a file larger
    /// than the chunk size makes a chunk of its own. After Quit GetChunk returns null.
    /// </summary>
    public class ChunkBuilder<T> where T : class
    {
        private readonly IChunkDispenser dispenser;
        private readonly CancellationToken cancel;
        private readonly BlockingCollection<Chunk<T>> ready = new BlockingCollection<Chunk<T>>();
        private readonly object locker = new object();
        private Chunk<T> current = new Chunk<T>();

        public ChunkBuilder(IChunkDispenser dispenser, CancellationToken cancel)
        {
            this.dispenser = dispenser;
            this.cancel = cancel;
        }

        public void AddFile(T info, byte[] content)
        {
            lock (locker)
            {
                if (current.TryAddPacket(info, content, dispenser.ChunkSize))
                    return;
                if (current.Count > 0)
                {
                    current.Close();
                    ready.Add(current);
                    current = new Chunk<T>();
                }
                current.AddPacketForced(info, content);
            }
        }

        /// <summary>
        /// Waits for the next full chunk; null once Quit was called and every chunk was taken.
        /// </summary>
        public Chunk<T> GetChunk()
        {
            Chunk<T> chunk;
            try
            {
                if (ready.TryTake(out chunk, Timeout.Infinite, cancel))
                    return chunk;
            }
            catch (System.OperationCanceledException)
            {
            }
            return null;
        }

        public void Quit()
        {
            lock (locker)
            {
                if (ready.IsAddingCompleted)
                    return;
                current.Close();
                if (current.Count > 0)
                    ready.Add(current);
                current = new Chunk<T>();
                ready.CompleteAdding();
            }
        }
    }
}
