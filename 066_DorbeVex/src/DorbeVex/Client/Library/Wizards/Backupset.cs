/*
 * An empty class that holds no state and has only a parameterless constructor.
 */
namespace DorbeVex.Client.Library.Wizards
{
	public class Backupset
	{
		public Backupset()
		{
		}
	}
}
