/*
 * Serializable integrity state with explicit values 0 to 3; Undefined is the default.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public enum JalderiaCheckIntegrityState
    {
        Undefined = 0,
        Valid = 1,
        Invalid = 2,
        Proceeding = 3,
    }
}
