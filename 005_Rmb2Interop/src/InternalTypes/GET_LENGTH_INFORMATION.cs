/*
 * Wraps a single 64-bit length value in a struct for native calls.
 */
namespace Rmb2.Interop.InternalTypes
{
    using System;

    internal struct GET_LENGTH_INFORMATION
    {
        public Int64 Length;
    }
}
