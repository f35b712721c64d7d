using System;
using VALSAFEN.Client.Core.Engines;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// The length the upload server holds for a file differs from the length the client sent.
    /// </summary>
    [Serializable]
    public class SizeMismatchException : VALSAFENException
    {
        public SizeMismatchException(string message) : base(message)
        {
        }

        public static SizeMismatchException New(Position local, Position remote, string serverFile, int packetLength)
        {
            return new SizeMismatchException($"Size mismatch for [{serverFile}] after a packet of {packetLength} byte(s): local {local}, remote {remote}.");
        }
    }
}
