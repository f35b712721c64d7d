/*
 * Binary helpers that write and read Guids, 32-bit integers, strings and byte arrays on a Stream
 * in a fixed layout. Integers are four bytes with the least significant byte first, and strings
 * and byte arrays are a four-byte length followed by that many bytes. Each Read method mirrors its
 * Write counterpart, so values must be read back in the same order and kind in which they were
 * written. Every read goes through ReadPayload, which throws rather than return short data.
 */
using System.IO;
using System.Text;

namespace Jalderia.Common.Security.Helpers
{
    public static class StreamHelper
    {
        public static void WriteGuid(System.Guid id, Stream outStream)
        {
            byte[] bytes = id.ToByteArray();
            outStream.Write(bytes, 0, bytes.Length);
        }

        public static System.Guid ReadGuid(Stream stream)
        {
            // A short stream throws instead of leaving zero bytes in the Guid.
            var bytes = ReadPayload(stream, 16);
            return new System.Guid(bytes);
        }

        public static void WriteString(string value, Stream outStream)
        {
            // Encoding.Unicode is UTF-16 little-endian, so the prefix counts bytes, not chars:
            // "ab" is written as 04 00 00 00 61 00 62 00.
            var bytes = Encoding.Unicode.GetBytes(value);
            WriteInt32(bytes.Length, outStream);
            outStream.Write(bytes, 0, bytes.Length);
        }

        public static string ReadString(Stream stream)
        {
            int strLength = ReadInt32(stream);
            var bytes = ReadPayload(stream, strLength);
            return Encoding.Unicode.GetString(bytes);
        }

        public static void WriteInt32(int value, Stream outStream)
        {
            byte[] bytes = new byte[4];
            // Low byte first; for -1 all four bytes are FF.
            bytes[0] = (byte)(value);
            bytes[1] = (byte)(value >> 8);
            bytes[2] = (byte)(value >> 16);
            bytes[3] = (byte)(value >> 24);
            outStream.Write(bytes, 0, 4);
        }

        public static int ReadInt32(Stream stream)
        {
            // Reads exactly four bytes or throws on a short stream.
            byte[] bytes = ReadPayload(stream, sizeof(int));
            // Rebuilds the value low byte first from uint pieces and casts to int at the end, so
            // FF FF FF FF gives -1.
            return (int)(((uint)bytes[0])
                | (((uint)bytes[1]) << 8)
                | (((uint)bytes[2]) << 16)
                | (((uint)bytes[3]) << 24));
        }

        public static void WriteBytes(byte[] value, Stream outStream)
        {
            WriteInt32(value.Length, outStream);
            outStream.Write(value, 0, value.Length);
        }

        public static byte[] ReadBytes(Stream stream)
        {
            var bytesLength = ReadInt32(stream);
            var result = ReadPayload(stream, bytesLength);
            return result;
        }

        private static byte[] ReadPayload(Stream stream, int length)
        {
            // A negative prefix, such as -1 read from FF FF FF FF, cannot be a length and is
            // rejected.
            if (length < 0)
                throw new InvalidDataException("Invalid length prefix in stream.");
            using (var buffer = new MemoryStream())
            {
                // The chunk is capped at 81920 bytes and the MemoryStream grows only as data
                // arrives, so a huge length prefix does not allocate its full size up front. A
                // zero length skips the loop and returns an empty array.
                var chunk = new byte[System.Math.Min(length, 81920)];
                int remaining = length;
                while (remaining > 0)
                {
                    int read = stream.Read(chunk, 0, System.Math.Min(remaining, chunk.Length));
                    // Read may return fewer bytes than asked, so the loop keeps going; only a
                    // result of 0 means the stream ended before length bytes were read.
                    if (read <= 0)
                        throw new EndOfStreamException();
                    buffer.Write(chunk, 0, read);
                    remaining -= read;
                }
                return buffer.ToArray();
            }
        }
    }
}
