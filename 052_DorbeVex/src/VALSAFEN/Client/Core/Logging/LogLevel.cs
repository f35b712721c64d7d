/*
 * Values are cumulative masks holding every more severe bit: Fatal 1, Error 3, Warn 7, Info 15,
 * Debug 31.
 */
namespace VALSAFEN.Client.Core.Logging
{
    [System.Flags]
    public enum LogLevel
    {
        None = 0,
        Fatal = 1,
        Error = Fatal + 2,
        Warn = Error + 4,
        Info = Warn + 8,
        Debug = Info + 16,
        Full = Debug
    }
}
