/*
 * Resource scopes numbered from 1, so the default value 0 matches no named member.
 */
namespace DorbeVex.Client.Library.Tools
{
	public enum ResourceScope
	{
		Connected = 1,
		GlobalNetwork = 2,
		Remembered = 3,
		Recent = 4,
		Context = 5,
	}
}
