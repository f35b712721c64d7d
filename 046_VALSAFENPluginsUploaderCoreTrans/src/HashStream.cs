/*
 * Forwards writes like its base and also feeds every written byte into running CRC-32 and CRC-32C
 * checksums, so the final values describe exactly what went to the target. Subclasses decide in
 * ValidateTransportHash how those values are checked.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public abstract class HashStream : DelegatingUploadStream, IHashStream
    {
        private readonly CRC32 _crc32 = new CRC32();
        private readonly Force.Crc32.Crc32CAlgorithm _crc32C = new Force.Crc32.Crc32CAlgorithm();

        protected HashStream(UploadFileInfoExt uploadFileInfo, Stream targetStream = null) : base(uploadFileInfo, targetStream)
        {
        }

        public abstract void ValidateTransportHash();

        public sealed override IHashStream AsHashStream => this;

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Hashing follows the base write, so bytes are counted only after the target has
            // accepted them.
            base.Write(buffer, offset, count);
            AddToHash(buffer, offset, count);
        }  

        protected void AddToHash(byte[] buffer, int offset, int count)
        {
            var bufferTemp = buffer;
            var offsetTemp = offset;
            // ContinueCrc receives only a count, so a slice at a non-zero offset is first copied
            // into a new array starting at 0.
            if (offset > 0)
            {
                bufferTemp = bufferTemp.Skip(offset).Take(count).ToArray();
                offsetTemp = 0;
            }
            _crc32.ContinueCrc(bufferTemp, count);
            _crc32C.TransformBlock(bufferTemp, offsetTemp, count, null, 0);
        }

        public int GetFinalCrc32()
        {
            return (int)_crc32.CrcU32;
        }

        public string GetFinalCrc32C()
        {
            _crc32C.TransformFinalBlock(Array.Empty<byte>(), 0, 0);
            // The CRC-32C is returned as the Base64 form of its hash bytes.
            return Convert.ToBase64String(_crc32C.Hash);
        }
    }
}
