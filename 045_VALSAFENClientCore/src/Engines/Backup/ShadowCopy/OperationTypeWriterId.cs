using System;

namespace VALSAFEN.Client.Core.Engines.Backup.ShadowCopy
{
	/// <summary>
	/// Class ids of the VSS writers a backup chooses or switches off: the Exchange writer, the SQL
	/// Server writer and the System writer.
	/// </summary>
	public static class OperationTypeWriterId
	{
		public static readonly Guid ExchangeWriterId = new Guid("76fe1ac4-15f7-4bcd-987e-8e1acb462fb7");

		public static readonly Guid MsSqlWiterId = new Guid("a65faa63-5ea8-4ebc-9dbd-a0c4db26912a");

		public static readonly Guid FileSystemWriterId = new Guid("e8132975-6f93-4464-a53e-1050253ae220");
	}
}
