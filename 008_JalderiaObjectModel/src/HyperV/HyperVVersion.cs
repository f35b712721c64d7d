/*
 * Hyper-V version, with Unknown as the zero default, followed by V1 and V2.
 */
using System.Diagnostics.CodeAnalysis;

namespace Jalderia.ObjectModel.HyperV
{
    public enum HyperVVersion
    {
        Unknown,
        V1,
        V2
    }
}
