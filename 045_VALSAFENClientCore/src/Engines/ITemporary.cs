/*
 * Anything that exposes a temporary path as a string.
 */
namespace VALSAFEN.Client.Core.Engines
{
    public interface ITemporary
    {
        string TempPath { get; }
    }
}
