/*
 * Filter that accepts every entry; FileEnumerator uses it when no filter is set.
 */
namespace VALSAFEN.Client.Core.Engine.Filters
{
	internal class NullFilter : IFileFilter
	{
		#region Implementation of IFileFilter

		public bool SatisfiedWith(FileEntry entry)
		{
			return true;
		}

		#endregion
	}
}
