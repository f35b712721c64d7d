using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Marks types defined inside this assembly for its own use.
    /// </summary>
    sealed class EmbeddedAttribute : Attribute
    {
    }
}
