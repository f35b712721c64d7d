/*
 * Defines nested severity levels for loggers as flag sets.
 */
namespace VALSAFEN.SharedContext.Logging
{
    using System;

    [Flags]
    public enum LogLevel
    {
        None = 0,

        Fatal = 1,

        /// <summary>
        /// Each level adds one bit to the more severe ones: Fatal 1, Error 3, Warn 7, Info 15,
        /// Debug 31.
        /// </summary>
        Error = Fatal | 1 << 1, 

        Warn = Error | 1 << 2, 

        Info = Warn | 1 << 3, 

        Debug = Info | 1 << 4,

        Full = Debug
    }
}
