// Stands for the product's own zip library Integration.ZipLib (not in the first commit): only
// ZipCheckerTool.ValidateZipFooters, which 045's ZipCheckerStream calls on the tail of a zip it
// has just written, is here.
using System;
using System.IO;

namespace Integration.ZipLib
{
    /// <summary>
    /// Checks the footer of a zip archive from the last bytes of its stream: the end-of-central-
    /// directory record must be there, and the central directory it points to must end right where
    /// that record (or its Zip64 form) begins.
    /// </summary>
    public static class ZipCheckerTool
    {
        private const uint EndOfCentralDirectorySignature = 0x06054b50;
        private const uint Zip64EndOfCentralDirectorySignature = 0x06064b50;
        private const uint Zip64LocatorSignature = 0x07064b50;
        private const uint CentralDirectorySignature = 0x02014b50;
        private const int EndOfCentralDirectorySize = 22;
        private const int Zip64LocatorSize = 20;

        /// <param name="tail">The last bytes of the archive.</param>
        /// <param name="cutOffset">How many bytes of the archive come before the tail.</param>
        public static void ValidateZipFooters(Stream tail, long cutOffset)
        {
            var bytes = new byte[tail.Length - tail.Position];
            var read = 0;
            while (read < bytes.Length)
            {
                var n = tail.Read(bytes, read, bytes.Length - read);
                if (n == 0)
                    break;
                read += n;
            }

            var eocd = -1;
            for (var i = bytes.Length - EndOfCentralDirectorySize; i >= 0; i--)
            {
                if (ReadUInt32(bytes, i) == EndOfCentralDirectorySignature &&
                    i + EndOfCentralDirectorySize + ReadUInt16(bytes, i + 20) == bytes.Length)
                {
                    eocd = i;
                    break;
                }
            }

            if (eocd < 0)
                throw new InvalidDataException("End of central directory record not found");

            long directorySize = ReadUInt32(bytes, eocd + 12);
            long directoryOffset = ReadUInt32(bytes, eocd + 16);
            long directoryEnd = cutOffset + eocd;

            if (directoryOffset == uint.MaxValue || directorySize == uint.MaxValue)
            {
                var locator = eocd - Zip64LocatorSize;
                if (locator < 0 || ReadUInt32(bytes, locator) != Zip64LocatorSignature)
                    throw new InvalidDataException("Zip64 end of central directory locator not found");

                var record = (long)ReadUInt64(bytes, locator + 8) - cutOffset;
                if (record < 0 || record + 56 > bytes.Length || ReadUInt32(bytes, (int)record) != Zip64EndOfCentralDirectorySignature)
                    throw new InvalidDataException("Zip64 end of central directory record not found");

                directorySize = (long)ReadUInt64(bytes, (int)record + 40);
                directoryOffset = (long)ReadUInt64(bytes, (int)record + 48);
                directoryEnd = cutOffset + record;
            }

            if (directoryOffset + directorySize != directoryEnd)
                throw new InvalidDataException(string.Format(
                    "Central directory ({0} bytes at {1}) does not end at its end record ({2})", directorySize, directoryOffset, directoryEnd));

            var start = directoryOffset - cutOffset;
            if (directorySize > 0 && start >= 0 && ReadUInt32(bytes, (int)start) != CentralDirectorySignature)
                throw new InvalidDataException("Central directory header not found at " + directoryOffset);
        }

        private static ushort ReadUInt16(byte[] b, int i) => (ushort)(b[i] | b[i + 1] << 8);

        private static uint ReadUInt32(byte[] b, int i) => (uint)(b[i] | b[i + 1] << 8 | b[i + 2] << 16 | b[i + 3] << 24);

        private static ulong ReadUInt64(byte[] b, int i) => ReadUInt32(b, i) | (ulong)ReadUInt32(b, i + 4) << 32;
    }
}
