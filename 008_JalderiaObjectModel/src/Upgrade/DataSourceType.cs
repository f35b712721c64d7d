namespace Jalderia.ObjectModel.Upgrade
{
	/// <summary>
	/// Database is pinned to zero, so it is also the default value of a field of this type.
	/// </summary>
	public enum DataSourceType
	{
		/// <summary>
		/// Data stored within the MS Sql Server database.
		/// </summary>
		Database = 0,
	}
}
