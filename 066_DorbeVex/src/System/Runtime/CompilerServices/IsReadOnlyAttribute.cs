/*
 * Empty internal marker attribute in the runtime's CompilerServices namespace.
 */
namespace System.Runtime.CompilerServices
{
	internal sealed class IsReadOnlyAttribute : Attribute
	{
	}
}
