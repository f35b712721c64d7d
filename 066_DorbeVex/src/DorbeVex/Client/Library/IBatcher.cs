/*
 * Packet-size contract: Succeed and Failed return counts, and Clone returns another IBatcher.
 */
namespace DorbeVex.Client.Library
{
    public interface IBatcher
    {
        int Succeed();
        int Failed();

        int PacketSize { get; }

        int Succeeds { get; }

        long Ceiling { get; }

        int Floor { get; }

        IBatcher Clone();
    }
}
