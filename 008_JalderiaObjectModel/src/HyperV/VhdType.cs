/*
 * VHD kind stored as a ushort starting at 2, so Dynamic is 3 and Differencing is 4; no member has
 * the value zero.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Jalderia.ObjectModel.HyperV
{
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    [Serializable()]
    public enum VhdType : ushort
    {
        Fixed = 2,
        Dynamic,
        Differencing
    }
}
