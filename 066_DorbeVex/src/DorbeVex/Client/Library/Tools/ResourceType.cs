/*
 * Resource types; the values are not contiguous and jump from 2 to 8.
 */
namespace DorbeVex.Client.Library.Tools
{
	public enum ResourceType
	{
		Any = 0,
		Disk = 1,
		Print = 2,
		Reserved = 8
	}

}
