/*
 * Gathers (info, bytes) packets into a chunk under a lock, keeping a running byte total that
 * callers check against a limit, and packs the packets into an uncompressed in-memory zip. Each
 * chunk takes a process-wide rising Id from a static counter. After Close, no packet is accepted;
 * Dispose closes the chunk and clears its packets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Ionic.Zip;
using Ionic.Zlib;

namespace VALSAFEN.Client.Core.Engine.Chunks
{
    public class Chunk<T> : IDisposable where T : class
    {
        private static long idCounter;

        public Chunk()
        {
            Lenght = 0;
        }

        public int Count
        {
            get { return packets.Count; }
        }

        public long Id
        {
            get { return id; }
        }

        /// <summary>
        /// Sum of the content lengths of all packets added so far.
        /// </summary>
        public int Lenght { get; private set; }

        public IEnumerable<Packet<T>> Packets
        {
            get { return packets; }
        }

        /// <summary>
        /// int.MaxValue as the limit means only a closed chunk refuses the packet, and since the
        /// result is discarded, such a refusal goes unnoticed.
        /// </summary>
        public void AddPacketForced(T contentInfo, byte[] content)
        {
            TryAddPacket(contentInfo, content, int.MaxValue);
        }

        public void Close()
        {
            lock (locker)
            {
                isClosed = true;
            }
        }

        public void Dispose()
        {
            Close();
            packets.Clear();
        }

        /// <summary>
        /// Entries are written in the order they were added, named by the selector and stored
        /// uncompressed; the zip stream is disposed before ToArray so that the finished archive is
        /// in the buffer.
        /// </summary>
        public byte[] MakePacketContent(Func<T ,string> zipFileNameSelector)
        {
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipOutputStream(stream, false))
                {
                    zip.CompressionLevel = CompressionLevel.None;
                    foreach (Packet<T> packet in Packets)
                    {
                        zip.PutNextEntry(zipFileNameSelector.Invoke(packet.Info)).CompressionLevel = CompressionLevel.None;
                        zip.Write(packet.Content, 0, packet.Content.Length);
                    }
                }
                stream.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The closed check, the limit check and the add share one lock, so two threads can't both
        /// pass the limit. Example: with Lenght 900 and limit 1000, a 100-byte packet is accepted
        /// and Lenght becomes 1000; a further 1-byte packet is refused.
        /// </summary>
        public bool TryAddPacket(T contentInfo, byte[] content, int lenghtLimit)
        {
            lock (locker)
            {
                if (!isClosed && Lenght + content.Length <= lenghtLimit)
                {
                    Lenght += content.Length;
                    packets.Add(new Packet<T>(contentInfo, content));
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Interlocked.Increment on the shared counter gives each chunk a distinct Id, starting at
        /// 1.
        /// </summary>
        private readonly long id = Interlocked.Increment(ref idCounter);
        private readonly object locker = new object();
        private readonly List<Packet<T>> packets = new List<Packet<T>>();
        private bool isClosed;
    }

    /// <summary>
    /// Immutable pair of a caller's info object and its bytes; Length is the byte count of the
    /// content.
    /// </summary>
    public class Packet<T> where T : class
    {
        public Packet(T info, byte[] content)
        {
            this.info = info;
            this.content = content;
        }

        public T Info
        {
            get { return info; }
        }

        public byte[] Content
        {
            get { return content; }
        }

        public int Length
        {
            get { return content.Length; }
        }

        private readonly T info;
        private readonly byte[] content; 

    }
}
