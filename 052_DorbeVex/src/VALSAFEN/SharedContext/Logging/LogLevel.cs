using System;

namespace VALSAFEN.SharedContext.Logging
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
  }
}
