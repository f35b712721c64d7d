/*
 * Byte-sized three-state boolean where Null is zero, so a default value reads as Null.
 */
namespace VALSAFEN.Client.Core.Engines.Domain
{
    public enum NBool : byte
    {
        Null = 0,
        True = 1,
        False = 2
    }
}
