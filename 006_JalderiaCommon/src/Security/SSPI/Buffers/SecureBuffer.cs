/*
 * Pairs a byte array with its buffer type and records the array's length at construction; a null
 * array throws there.
 */
using System;

namespace Jalderia.Common.Security.SSPI.Buffers
{
    /// <summary>
    /// Wrapper for SecBuffer
    /// </summary>
    internal class SecureBuffer
    {
        public SecureBuffer(byte[] buffer, BufferType type)
        {
            Buffer = buffer;
            Type = type;
            // Length is captured once, so replacing Buffer later does not update it.
            Length = Buffer.Length;
        }

        #region Properties

        public BufferType Type { get; set; }

        public Byte[] Buffer { get; set; }

        public int Length { get; internal set; }

        #endregion
    }
}
