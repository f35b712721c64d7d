/*
 * Cumulative masks, each including the bits of every more severe level; Full equals Debug.
 */
namespace VALSAFEN.Client.Core.Logging
{
    [System.Flags]
    public enum LogLevel
    {
        None = 0x0,
        Fatal = 0x1,
        Error = 0x3,
        Warn = 0x7,
        Info = 0xF,
        Debug = 0x1F,
        Full = 0x1F
    }
}
