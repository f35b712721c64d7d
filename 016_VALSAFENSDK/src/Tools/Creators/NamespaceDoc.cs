/*
 * Declares an empty internal class in the creators namespace, with no members.
 */
namespace VALSAFEN.SDK.Tools.Creators
{
    internal class NamespaceDoc
    {
    }
}
