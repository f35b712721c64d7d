/*
 * Queues one file for live backup by inserting a row marked unprocessed, with the account's login
 * and id and two optional dates; each call runs one insert.
 */
using DorbeVex.Common;
using DorbeVex.Common.DB;
using System;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.Client.Library.Core
{

	public class ProtectedFile
	{
		private string fileName;
		private DateTime lastProtectDate;
		private DateTime modDate;


		private string insertSql = @"
	INSERT INTO tbl_liveBackupFilesToBeProcessed 
		(tUsername, tFilename, id_account, bIsProsessed, dLastprotecdate, dModDate) 
	VALUES (?, ?, ?, ?, ?, ?)";

		public ProtectedFile(string fileName)
		{
			// An empty name is refused as well as null.
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentNullException("fileName");
			}

			this.fileName = fileName;
			
			// DateTime.MinValue marks a date as not set and is written as-is.
			this.lastProtectDate = DateTime.MinValue;
			this.modDate = DateTime.MinValue;
		}

		public DateTime LastProtectDate
		{
			get {
				return this.lastProtectDate;
			}
			set {
				this.lastProtectDate = value;
			}
		}

		public DateTime ModDate
		{
			get
			{
				return this.modDate;
			}
			set
			{
				this.modDate = value;
			}
		}

		public void SaveForLiveProtect(Account account)
		{
			// Set dates are cut to their calendar day, dropping the time of day before the insert.
			DateTime lastProtect = this.lastProtectDate != DateTime.MinValue ? this.lastProtectDate.Date : DateTime.MinValue;
			DateTime modDate = this.modDate != DateTime.MinValue ? this.modDate.Date : DateTime.MinValue;
			DBManager.DbConfig().ExecuteNonQuery(insertSql, new object[] { account.Login, this.fileName, account.Id, false, lastProtect, modDate});
		}
	}
}
