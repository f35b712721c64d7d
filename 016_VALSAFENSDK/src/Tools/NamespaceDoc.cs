/*
 * Declares an empty internal class in the root tools namespace.
 */
namespace VALSAFEN.SDK.Tools
{
    internal class NamespaceDoc
    {
    }
}
