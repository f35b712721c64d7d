/*
 * Empty internal class in the enumerations namespace with no members.
 */
namespace VALSAFEN.SDK.Contracts.DataContracts.Enums
{
	class NamespaceDoc
	{
	}
}
