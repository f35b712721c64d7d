using System;

namespace Operations.Logger
{
  [Flags]
  public enum LogLevel
  {
    /// <summary>
    /// Each level includes all the less verbose ones below it.
    /// </summary>
    None   = 0,  // 0000
    Fatal   = 1,  // 0001
    Error = 3,  // 0011
    Warn  = 7,  // 0111
    Info  = 15, // 1111
    Debug = 31, // 1+1111
    /// <summary>
    /// Full has the same value as Debug, so both turn on every level.
    /// </summary>
    Full  = 31, // 1+1111

    /// <summary>
    /// The names the operations library and its callers use for the same levels.
    /// </summary>
    Disabled = None,
    Critical = Fatal,
    Errors = Error,
    Warnings = Warn,
    Warning = Warn,
    Informative = Info,
    Verbose = Debug,
    Trace = 0x20 | Debug,
    /// <summary>
    /// Progress messages only; an operation at this level writes no log line.
    /// </summary>
    Progress = 0x40,
    /// <summary>
    /// Application-wide messages (start, heartbeat); written as Info.
    /// </summary>
    System = 0x80 | Info,
    All = 0xFF,
  }
}
