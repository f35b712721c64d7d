/*
 * Display types for a resource, with explicit numbers 0 to 11 that stay fixed if members are
 * reordered.
 */
namespace DorbeVex.Client.Library.Tools
{
	public enum ResourceDisplaytype
	{
		Generic = 0,
		Domain = 1,
		Server = 2,
		Share = 3,
		File = 4,
		Group = 5,
		Network = 6,
		Root = 7,
		Shareadmin = 8,
		Directory = 9,
		Tree = 10,
		Ndscontainer = 11,
	}
}
