/*
 * Chooses whether validator comparisons treat values as strings or 32-bit integers.
 */
namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	public enum CompareType
	{
		String = 0,
		Int32 = 1,
	}
}
