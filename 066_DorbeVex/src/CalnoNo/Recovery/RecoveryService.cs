using System;
using System.Data;
using System.IO;
using CalnoNo.TordeTro;

namespace CalnoNo.Recovery
{
	/// <summary>
	/// The folder and recovery-list helpers of RecoveryProcessor: its scratch folders under the
	/// temporary folder, and the size and version that the local recovery list (tbl_Recover) holds
	/// for a key of the form "{tVlistpk}?{tDeltapk}" (FDLIST42?DELT7, or FDLIST42?-1 for the newest).
	/// </summary>
	public sealed class RecoveryService
	{
		private RecoveryService()
		{
		}

		/// <summary>
		/// Empties the folder, creating it when missing; returns the folder, or an empty string when
		/// it could not be emptied.
		/// </summary>
		public static string ClearFolder(string folder)
		{
			try
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
				Directory.CreateDirectory(folder);
				return folder;
			}
			catch (Exception ex)
			{
				SysLog.LogError(ex, "ClearFolder " + folder);
				return string.Empty;
			}
		}

		public static void DeleteFolder(string folder)
		{
			try
			{
				if (folder != string.Empty && Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
			catch (Exception ex)
			{
				SysLog.LogError(ex, "DeleteFolder " + folder);
			}
		}

		/// <summary>
		/// Size (tSpace) and version (nVer) of the key's row in the recovery list; -1 and 1 when the
		/// list has no such row.
		/// </summary>
		public static void GetFileInfo(string key, out long size, out int version)
		{
			size = -1;
			version = 1;

			string[] parts = key.Split('?');
			DataTable table = parts[1] == "-1"
				? DBManager.GetDataTableWithParameters("select tSpace, nVer from tbl_Recover where tVlistpk = ? order by nVer desc", parts[0])
				: DBManager.GetDataTableWithParameters("select tSpace, nVer from tbl_Recover where tVlistpk = ? and tDeltapk = ?", parts[0], parts[1]);
			if (table == null || table.Rows.Count == 0)
				return;

			size = Convert.ToInt64(table.Rows[0]["tSpace"]);
			version = Convert.ToInt32(table.Rows[0]["nVer"]);
		}
	}
}
