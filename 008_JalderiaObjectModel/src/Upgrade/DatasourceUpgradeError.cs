namespace Jalderia.ObjectModel.Upgrade
{
	/// <summary>
	/// Enumerates storages and Vdisks inconsistencies, related to the ddb upgrade process.
	/// </summary>
	public enum DatasourceUpgradeError
	{
		/// <summary>
		/// No inconsistencies found.
		/// </summary>
		None,
		/// <summary>
		/// The storage is registered, but the backup session or Vdisk is not found in ddb.
		/// </summary>
		Warning,
		/// <summary>
		/// The storage is not registered, but backup session or Vdisk is found in ddb. In this case source ddb is required to make sure that there are no links to the backup session or virtual storage.
		/// </summary>
		Error,
	}
}
