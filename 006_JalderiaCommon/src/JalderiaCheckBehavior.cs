/*
 * Serializable check mode stored as uint: Default is 0 and StopOnError is 1.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public enum JalderiaCheckBehavior : uint
    {
        Default = 0,
        StopOnError,
    }
}
