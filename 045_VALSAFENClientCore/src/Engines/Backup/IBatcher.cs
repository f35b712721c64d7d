/*
 * Batch sizing state updated through Succeed and Failed, which both return ints. It exposes Floor
 * and Ceiling properties and can be copied with Clone.
 */
namespace VALSAFEN.Client.Core.Engines.Backup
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
