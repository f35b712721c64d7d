/*
 * Empty internal class with no members and no data contract attribute.
 */
namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    internal class NamespaceDoc
    {
    }
}
