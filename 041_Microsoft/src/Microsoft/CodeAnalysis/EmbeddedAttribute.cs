/*
 * Declares an empty sealed attribute class with only a parameterless constructor.
 */
namespace Microsoft.CodeAnalysis
{
    sealed class EmbeddedAttribute : System.Attribute
    {
        public EmbeddedAttribute()
        {
        }
    }
}
