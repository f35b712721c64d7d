/*
 * A named channel that transfers a byte array at an offset, flags the last chunk and returns a
 * Position. It also reports whether it is valid.
 */
using VALSAFEN.Client.Core.Secure;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public interface ITransferChannel
    {
        string Name { get; }

        Position GetPosition();
        Position Transfer(byte[] bytes, long offset, bool isLast);
        bool IsValid { get; }
    }
}
