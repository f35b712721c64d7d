using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Raised when the checksum the storage reports for an upload differs from the one computed
    /// locally, so the upload cannot be trusted.
    /// </summary>
    [Serializable]
    public class CheckSumMismatchException : VALSAFENException
    {
        public CheckSumMismatchException(string message) : base(message)
        {
        }

        public static CheckSumMismatchException New(VALSAFEN.Client.Core.Engines.Position local, VALSAFEN.Client.Core.Engines.Position remote, string serverFile, int packetLength)
        {
            return new CheckSumMismatchException($"CRC32 mismatch for [{serverFile}] after a packet of {packetLength} byte(s): local {local}, remote {remote}.");
        }
    }
}
