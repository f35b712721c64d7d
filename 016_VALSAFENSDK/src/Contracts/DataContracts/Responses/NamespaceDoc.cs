/*
 * Declares an empty internal class, with no members, in this namespace.
 */
using System.Runtime.CompilerServices;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    class NamespaceDoc
    {
    }
}
