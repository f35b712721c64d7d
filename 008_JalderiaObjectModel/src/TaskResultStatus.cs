/*
 * Flags result status; SuccessWithInfo is Success | Fail, so HasFlag(Fail) also holds.
 */
using System;

namespace Jalderia.ObjectModel
{
    [Serializable]
    [Flags]
    public enum TaskResultStatus : long
    {
        None = 0x00,
        Success = 0x01,
        Fail = 0x02,
        SuccessWithInfo = None | Success | Fail, // 0x03,
    }
}
