/*
 * Serializable callback answer stored as uint: None 0, Abort 1, Retry 2.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public enum JalderiaCallbackResult : uint
    {
        None,
        Abort,
        Retry,
    }
}
