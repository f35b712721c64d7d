/*
 * Wraps one row of the local tbl_config table as an account: constructors load the row by login
 * through an OleDb adapter, or build a detached blank row, and the properties read and write that
 * row's fields in memory. Changes reach the database only through Save, which writes every column
 * back by id_account, or through the Password setter, which writes that one column at once.
 * UpdateAccountInformation pulls details from the web service into the row and then calls Save.
 * Used space is summed separately from tbl_Recover into the usedSpace field whenever an account is
 * loaded or its formatted used space is read.
 */
using System;
using System.Data;
using VALSAFENTools;
using DorbeVex.Client.Library.UI;

namespace CalnoNo
{
	public class Account {
		
		#region Ctor
		/// <summary>
		///  Empty Ctor
		/// </summary>
		public Account()
		{		
			// The blank row comes from the table's row factory but is never added to dataTable,
			// and no adapter is built, so this instance has nothing to load from or write back
			// through the adapter.
			System.SysLog.Trace("Creat an empty Account");
			this.row = this.dataTable.Newtbl_configRow();
			// Every column is set to DBNull so that no default values from the typed table are
			// left in the new row.
			for(int i=0;i<this.dataTable.Columns.Count;i++)
			{
				this.row[i]=DBNull.Value;
			}
		}
        public override string ToString()
        {
            return this.Login;
        }

    public string GetAccountStatus()
    {
      // Sends the login and the running client version to the service and returns its raw reply;
      // ConvertAccountStatus turns that reply into an enum value.
      CalnoNo.WSAuthetication.auth iws = TordeTro.WS.GetAutentication();
      string strStatus = iws.CheckValidity(this.Login, VALSAFENTools.Services.CurrentVersion);

      return strStatus;
    }
    public TordeTro.AccountStatus ConvertAccountStatus(string strStatus)
    {
      // The match is an exact, case-sensitive string comparison against the service's reply text,
      // so any change in wording, including a null reply, falls to Unknown.
      switch (strStatus)
      {
        case "Ok":
          return TordeTro.AccountStatus.Ok;
        case "Your Trial Account has Expired! Please Renew the service!":
          return TordeTro.AccountStatus.Expired;
        case "Patch":
          return TordeTro.AccountStatus.Patch;
        case "PatchMust":
          return TordeTro.AccountStatus.PatchMust;
        case "Your Account has been disabled. If you think this is a mistake – please contact technical support at http://www.backupservice.example/support/":
          return TordeTro.AccountStatus.Disabled;
        default:
          return TordeTro.AccountStatus.Unknown;
      }

    }
		/// <summary>
		/// Standard Ctor
		/// </summary>
		public Account(string Login, string Password)
		{
            System.SysLog.Trace(string.Format("Creating account with Login: '{0}' and some password.", Login));

            // The password is encrypted before anything else, but it is stored only when no row
            // exists for this login; an existing row keeps its stored password.
            Password = Global.EncryptPassword(Password);
			System.Data.OleDb.OleDbConnection con= CalnoNo.TordeTro.DBManager.GetNewConnection();
			dAdapter = new System.Data.OleDb.OleDbDataAdapter("select * from tbl_config where tUsername = ?", con);
			// A null login is sent as an empty string, so the query runs and finds no row rather
			// than failing on a null parameter.
			dAdapter.SelectCommand.Parameters.Add(new System.Data.OleDb.OleDbParameter("@login", Login ?? string.Empty));
			if (con.State == System.Data.ConnectionState.Closed)
				con.Open();
			// The adapter is kept in dAdapter so that Save can use it later for this same table.
			dAdapter.Fill(this.dataTable);

			if (this.dataTable.Rows.Count > 0)
			{
                System.SysLog.Trace("Account exist at database - Fill row object");
				// Only the first matching row is used; any further rows with the same username are
				// ignored.
				this.row = (VALSAFENDatabaseTables.tbl_configRow) this.dataTable.Rows[0];
				this.UpdateUsedSpace();
			}
			else
			{
                System.SysLog.Trace("Account DO NOT exist at database - create a new row object");
				this.usedSpace = 0;
				this.row = this.dataTable.Newtbl_configRow();
				// AcceptChanges on the next lines ends this edit and marks the new row Unchanged,
				// so it sits in dataTable as if it had been loaded rather than as a pending
				// insert.
				this.row.BeginEdit();
				this.row.tPassword = Password;
				this.row.tUsername = Login;
				this.dataTable.Rows.Add(this.row);
				this.row.AcceptChanges();
			}
			con.Close();
		}
		/// <summary>
		/// Ctor for an account identified by its login
		/// </summary>
		/// <param name="login"></param>
		public Account(string login)
		{
            System.SysLog.Trace("Creating account with Login: " + login);
			// Same path as the login-and-password constructor, except that a newly created row
			// gets only the username and no password.
			System.Data.OleDb.OleDbConnection con= CalnoNo.TordeTro.DBManager.GetNewConnection();
			dAdapter = new System.Data.OleDb.OleDbDataAdapter("select * from tbl_config where tUsername = ?", con);
			dAdapter.SelectCommand.Parameters.Add(new System.Data.OleDb.OleDbParameter("@login", login ?? string.Empty));
			if (con.State == System.Data.ConnectionState.Closed)
				con.Open();
			dAdapter.Fill(this.dataTable);
			if (this.dataTable.Rows.Count > 0)
			{
                System.SysLog.Trace("Account exist at database - Fill row object");
				this.row = (VALSAFENDatabaseTables.tbl_configRow) this.dataTable.Rows[0];
				this.UpdateUsedSpace();
			}
			else
			{
                System.SysLog.Trace("Account DO NOT exist at database - create a new row object");
				this.usedSpace = 0;
				this.row = this.dataTable.Newtbl_configRow();
				this.row.BeginEdit();
				this.row.tUsername = login;
				this.dataTable.Rows.Add(this.row);
				this.row.AcceptChanges();
			}
			con.Close();
		}
		#endregion
		#region Public Properties

    public bool HasProtectedFiles
    {
            //check if there is at least one protected file, if is return true, else return false
      get
      {
       
        // Two checks run in turn on every read: first any directory entry for this user in
        // tbl_dirlist, then any explicitly protected entry in tbl_protect; the first hit returns
        // true at once.
        string sql = @"SELECT TOP 1 idcnt
						FROM tbl_dirlist
						WHERE tuname = ?";
        System.Data.DataTable dt1 = CalnoNo.TordeTro.DBManager.GetDataTableWithParameters(sql, new object[] { this.Login });
        if (dt1 != null)
        {
          // TOP 1 limits each query to one row, so the count is only ever 0 or 1 here; if both
          // queries return null it keeps its starting value of -1 and the final test returns
          // false.
          this._countOfProtectedfiles = dt1.Rows.Count;
          if (this._countOfProtectedfiles > 0)
          {
            return true;
          }
        }

        sql = @"SELECT TOP 1 recordid
						FROM tbl_protect 
						WHERE tUsername = ?
						AND explicitlyProtected = true";
        System.Data.DataTable dt2 = CalnoNo.TordeTro.DBManager.GetDataTableWithParameters(sql, new object[] { this.Login });
        if (dt2 != null)
        {
          this._countOfProtectedfiles = dt2.Rows.Count;
          if (this._countOfProtectedfiles > 0)
          {
            return true;
          }
        }

        return this._countOfProtectedfiles > 0;
      }
    }

    public long AvialableSpace
    {
      get
      {
        // Reads tAccSpace, a string field, as a number; the setter writes the number back as a
        // string.
        return Convert.ToInt32(this.row.tAccSpace);
      }
      set
      {
        row.tAccSpace = value.ToString();
      }
    }

		/// <summary>
		/// Starts at -1 to mean not yet checked; only HasProtectedFiles updates it.
		/// </summary>
		private int _countOfProtectedfiles = -1;

		/// <summary>
		/// Get formated text for the available space
		/// </summary>
		public string GetAvailableSpace
		{
			get
			{
				// tAccSpace is treated as kilobytes: divided once by 1024 gives megabytes, and
				// values of 1000 or more are divided again for gigabytes, e.g. 2097152 gives 2048
				// Mb, which is shown as 2 Gb, with number formatting taken from Global.nfi.
				decimal space = Convert.ToDecimal(row.tAccSpace) / (decimal)1024;
				if (space < 1000)
					return space.ToString("N", Global.nfi) + " Mb";
				else
					return (space / (decimal)1024).ToString("N", Global.nfi) + " Gb";
			}
		}
		/// <summary>
		/// Get the UsedSpace for the account
		/// </summary>
		public long UsedSpace
		{
			get
			{
				// usedSpace holds kilobytes; this converts it to bytes, in a long, since 2 Gb and
				// more do not fit an int.
				return this.usedSpace * 1024L;
			}
		}
		/// <summary>
		/// Get the formated UsedSpace
		/// </summary>
		public string GetUsedSpace
		{
			get
			{
				// Re-reads the total from the database first, so every read of this property runs
				// a query.
				this.UpdateUsedSpace();
				long space = usedSpace;
				if (space < 1000)
				{
					return space.ToString() + " Kb";
				}
				// Division here is on long integers, so fractions are dropped before formatting:
				// 1500 Kb becomes 1 Mb, and 1500000 Kb gives 1464, which is 1000 or more, so it
				// becomes 1500000 / 1048576 = 1 Gb.
				if (space / 1024 < 1000)
					return (space / 1024).ToString("N", Global.nfi) + " Mb";
				else
					return (space / (1024 * 1024)).ToString("N", Global.nfi) + " Gb";
			}
		}
		/// <summary>
		/// Get Account Expiration
		/// </summary>
		public DateTime DateExpiration
		{
			get
			{
				// Set from the server's reply by UpdateAccountInformation.
				return this.row.dAccToDate;
			}
		}
		public string Login
		{
			get { return this.row.tUsername; }
		}
    public string Password
    {
      get
      {
        // The row holds only the encrypted form; decryption happens on every read.
        return Global.DecryptPassword(this.row.tPassword);
      }

      set
      {
        try
        {
          System.SysLog.Trace("Save account password");
          // Unlike other setters, this one writes straight to the database by id_account instead
          // of waiting for Save.
          this.row.tPassword = Global.EncryptPassword(value);
          System.Data.OleDb.OleDbConnection con = CalnoNo.TordeTro.DBManager.GetNewConnection();
          System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand("update tbl_config set tPassword = ? where id_account = ?", con);
          cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@password", this.row.tPassword));
          cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@id_account", this.row.id_account));
          if (con.State == System.Data.ConnectionState.Closed)
            con.Open();
          cmd.ExecuteNonQuery();
          con.Close();
        }
        catch (Exception ex)
        {
          // A failure is logged and shown to the user in a message box, not rethrown, so callers
          // cannot tell the save failed; the row already holds the new encrypted value.
          System.SysLog.LogError(ex, "Cannot save account password..");
          ElriVia.Show(null, SR.ACCOUNT_ERROR_SAVING_PASSWORD + ex.Message, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
      }
    }
    public bool AutoLogin
    {
      get
      {
        // Only a stored value of exactly 1 counts as enabled.
        return this.row.AutoLog == 1;
      }
      set
      {
        this.row.AutoLog = Global.BoolToInt(value);
      }
    }

    public string RecoveryPath
    {
      get
      {
        return this.row.D_path;
      }
      set
      {
        this.row.D_path = value;
      }
    }

    public bool EnableOnlineBackup
    {

      get
      {
        return this.row.bLiveBackupEnabled;
      }
      set
      {
        this.row.bLiveBackupEnabled = value;
      }
    }
    public string CustomMask
    {
      get
      {
        return this.row.tFilterMaskString;
      }
      set
      {
        this.row.tFilterMaskString = value;
      }
    }

    public TordeTro.FilterType FileTypeFilter
    {
      get
      {
        // If both flags are set, the inclusion filter wins, since it is tested before the
        // exclusion case.
        if (!this.row.bInclusionFilterOn && !this.row.bExclusionFilterOn)
        {
          return TordeTro.FilterType.NoFilter;
        }
        if (this.row.bInclusionFilterOn)
        {
          return TordeTro.FilterType.IncludeFile;
        }
        return TordeTro.FilterType.ExcludeFile;
      }
      set
      {
        // Any value other than NoFilter or IncludeFile turns on the exclusion filter; the two
        // flags are always set as a pair so that at most one is true.
        switch (value)
        {
          case TordeTro.FilterType.NoFilter:
            row.bInclusionFilterOn = false;
            row.bExclusionFilterOn = false;
            break;
          case TordeTro.FilterType.IncludeFile:
            row.bInclusionFilterOn = true;
            row.bExclusionFilterOn = false;
            break;
          default:
            row.bInclusionFilterOn = false;
            row.bExclusionFilterOn = true;
            break;
        }
      }
    }
    public bool EmailReport
    {
      get
      {
        return this.row.bEmailReportsToBeSent;
      }
      set
      {
        this.row.bEmailReportsToBeSent = value;
      }
    }
    public string EmailAddress
    {
      get
      {
        return this.row.tEmailAddressToSendReportsTo;
      }
      set
      {
        this.row.tEmailAddressToSendReportsTo = value;
      }
    }
    public TordeTro.IntelliCacheLevel CacheSettings
    {
      get
      {
        // 0 and 1 map to fixed levels and any other stored number reads as IntelliCache; the
        // setter writes 2 for that level, so a round trip changes an unknown number to 2.
        switch ((int)this.row.numCachingLevel)
        {
          case 0:
            return TordeTro.IntelliCacheLevel.EntireFile;
          case 1:
            return TordeTro.IntelliCacheLevel.BinaryCompression;
          default:
            return TordeTro.IntelliCacheLevel.IntelliCache;
        }
      }
      set
      {
        switch (value)
        {
          case TordeTro.IntelliCacheLevel.EntireFile:
            this.row.numCachingLevel = 0;
            break;
          case TordeTro.IntelliCacheLevel.BinaryCompression:
            this.row.numCachingLevel = 1;
            break;
          default:
            this.row.numCachingLevel = 2;
            break;
        }
      }
    }
    public bool AutoDialup
    {
      get
      {
        // The auto-dialup setting is stored in the generic bFlag1 column.
        return this.row.bFlag1;
      }
      set
      {
        this.row.bFlag1 = value;
      }
    }
    public bool EnabledSchedule
    {
      get
      {
        return Global.IntToBool(this.row.AutoSync);
      }
      set
      {
        this.row.AutoSync = Global.BoolToInt(value);
      }
    }
		#endregion
		#region Public Methods
		/// <summary>
		/// Update Account information from server
		/// </summary>
		public void UpdateAccountInformation()
		{
			SysLog.Trace("Update account info from server");
			// The reply is one string split on '?' and read by position: 0 user, 1 account space,
			// 2 account number, 3 used space, 4 start date, 5 end date, 6 total files; a reply
			// with fewer than seven fields, or an unparsable date or number, throws here, before
			// Save.
			string strResult = TordeTro.WS.GetProcess().GetDetails(Login);
			string[] values = strResult.Split('?');
			row.tAccSpace = values[1];
			row.tUser = values[0];
			row.tAccNo = values[2];
			row.tUsedSpace = values[3];
			row.dAccFromDate = Convert.ToDateTime(values[4]);
			row.dAccToDate = Convert.ToDateTime(values[5]);
			row.iTotFiles = int.Parse(values[6]);
			this.Save();
		}
		/// <summary>
		/// Save account information changed
		/// </summary>
		public void Save()
		{
            try
            {
                System.SysLog.Trace("Save account info to the database");
                // Both AcceptChanges calls come before the adapter update, so the table holds no
                // pending changes when dAdapter.Update runs; the UPDATE command below is what
                // writes the row's values.
                row.AcceptChanges();
                this.dataTable.AcceptChanges();
                this.dAdapter.Update(this.dataTable);

                System.Data.OleDb.OleDbConnection con = TordeTro.DBManager.GetNewConnection();
                if (con.State == System.Data.ConnectionState.Closed)
                    con.Open();
                // OleDb binds '?' placeholders by position, not by name, so the 34 parameters
                // added below must stay in exactly the order of the columns in this statement,
                // with id_account last for the WHERE clause.
                System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand("update tbl_config set tusername = ?, tpassword = ?, tsynctime = ?, tsyncfreq = ?, tsyncvalue = ?, imissedevent = ?, d_path = ?, tSchdComplete = ?, dNextSchdTime = ?, autolog = ?, AutoSync = ?, ProtectView = ?, ipAddressOfServerToUse = ?, haveDisplayedWelcomePopup = ?, bInclusionFilterOn = ?, bExclusionFilterOn = ?, tFilterMaskString = ?, bLiveBackupEnabled = ?, bOpenFileBackupEnabled = ?, bShouldRunAsService = ?, numCachingLevel = ?, numIntelliCacheThreshold = ?, tAccSpace = ?, tUser = ?, tAccNo = ?, tUsedSpace = ?, dAccFromDate = ?, dAccToDate = ?, iTotFiles = ?, bPerformMissedBackups = ?, iHourlyIncrement = ?, bEmailReportsToBeSent = ?,  tEmailAddressToSendReportsTo = ? where id_account = ?", con);
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@login", this.row.tUsername));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@password", this.row.tPassword));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@tsynctime", this.row.tSyncTime));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@tsyncfreq", this.row.tSyncfreq));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@tsyncvalue", this.row.tSyncValue));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@imissedevent", this.row.imissedevent));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@d_path", this.row.D_path));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@tSchdComplete", this.row.tSchdComplete));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@dNextSchdTime", this.row.dNextSchdTime));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@autolog", this.row.AutoLog));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@autoSync", this.row.AutoSync));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@protectView", this.row.ProtectView));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@ipAddressOfServerToUse", this.row.ipAddressOfServerToUse));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@haveDisplayedWelcomePopup", this.row.haveDisplayedWelcomePopup));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@bInclusionFilterOn", this.row.bInclusionFilterOn));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@bExclusionFilterOn", this.row.bExclusionFilterOn));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@tFilterMaskString", this.row.tFilterMaskString));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@bLiveBackupEnabled", this.row.bLiveBackupEnabled));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@bOpenFileBackupEnabled", this.row.bOpenFileBackupEnabled));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@bShouldRunAsService", this.row.bShouldRunAsService));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@numCachingLevel", this.row.numCachingLevel));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@numIntelliCacheThreshold", this.row.numIntelliCacheThreshold));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@tAccSpace", this.row.tAccSpace));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@tUser", this.row.tUser));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@tAccNo", this.row.tAccNo));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@tUsedSpace", this.row.tUsedSpace));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@dAccFromDate", this.row.dAccFromDate));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@dAccToDate", this.row.dAccToDate));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@iTotFiles", this.row.iTotFiles));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@bPerformMissedBackups", this.row.bPerformMissedBackups));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@iHourlyIncrement", this.row.iHourlyIncrement));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@bEmailReportsToBeSent", this.row.bEmailReportsToBeSent));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@tEmailAddressToSendReportsTo", this.row.tEmailAddressToSendReportsTo));
                cmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@id_account", this.row.id_account));
                // A row whose id_account matches nothing, as for a new row that was never
                // inserted, updates no rows and raises no error.
                cmd.ExecuteNonQuery();
                con.Close();

                System.SysLog.Trace("Account was updated succesfully !!!");
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; the row keeps its in-memory values and callers
                // are not told the save failed.
                System.SysLog.LogError(ex, "Error updating Account at Account.Save()");
                this.dataTable.AcceptChanges();
                row.AcceptChanges();
            }

		}

		/// <summary>
		/// Get the Account id
		/// </summary>
		public long id { get{ return row.id_account; } }
		/// <summary>
		/// Get the Server Url where the account was created
		/// </summary>
		public string serverURL { get { return row.ipAddressOfServerToUse; } }
		/// <summary>
		/// Show a form indicating that the current Account has expired
		/// </summary>
		public void ShowExpired()
		{
			// The form is modal, so the call blocks until the user closes it.
			frmAccountExpired frmExpired = new frmAccountExpired();
			frmExpired.ShowDialog(this);
		}
		/// <summary>
		/// Change account's password
		/// </summary>
		public string ChangePassword(string newPassword)
		{
            try
            {
                // With no connection, the localized no-internet message is returned in place of a
                // server reply, and the server is not contacted.
                if (!TordeTro.InternetConnection.CheckInternetConnection())
                    return SR.GLOB_NO_INTERNET;

                // The current password is decrypted from the row and sent with the new one so the
                // server can check it.
                string result = TordeTro.WS.GetConfig().changepwd(this.Login, this.Password, newPassword);
                // Only the exact reply "Changed" updates the local password, through the setter,
                // which also writes it to the database; any other reply is returned unchanged for
                // the caller to show.
                if (result == "Changed")
                    this.Password = newPassword;
                return result;
            }
            catch (Exception ex)
            {
                System.SysLog.LogError(ex, "Error changing account's password at ChangePassword()");
                // Exceptions come back as their message text, so callers get a string in every
                // case and must compare it to "Changed" to detect success.
                return ex.Message;
            }
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// Get the account's used space from the database
		/// </summary>
		private void UpdateUsedSpace()
		{
			// Reset first, so a failed query or an account with no tbl_Recover rows leaves the
			// total at 0.
			usedSpace = 0;
			System.SysLog.Trace("GetAccountUsedSpace for account id: " + this.id.ToString());
			try
			{
				System.Data.OleDb.OleDbConnection cnn = TordeTro.DBManager.GetNewConnection();
				if (cnn.State == System.Data.ConnectionState.Closed)
					cnn.Open();
				// The account id is a long taken from the row and is joined into the SQL text
				// instead of being passed as a parameter.
				System.Data.OleDb.OleDbCommand cmd = new System.Data.OleDb.OleDbCommand("SELECT SUM(tSpace) AS TotalUsed FROM " +
																																								"tbl_Recover where tbl_Recover.id_account = " + this.id + ";", cnn);
				object result = cmd.ExecuteScalar();
				cnn.Close();
				// SUM over no rows returns NULL, which comes back as DBNull, so the zero set above
				// is kept.
				if (result != System.DBNull.Value)
				{
					this.usedSpace = Convert.ToInt32(result);
					SysLog.Trace("Get from database account used space:  " + this.usedSpace.ToString());
				}
			}
			catch (Exception ex)
			{
				System.SysLog.LogError(ex, "Error getting account UsedSpace.");
			}
		}
		#endregion

        public static System.Collections.Specialized.StringCollection GetUserNames()
        {
            // Reads the username of every row in tbl_config; a null result from the query gives an
            // empty collection, not null.
            System.Data.DataTable dt = TordeTro.DBManager.GetDataTableWithParameters("SELECT     tUsername\r\n" +
												"\t\t\t\tFROM         tbl_config", new object[] { });

            System.Collections.Specialized.StringCollection userNames = new System.Collections.Specialized.StringCollection();

            if (dt == null) return userNames;

            foreach (DataRow dr in dt.Rows)
            {
                userNames.Add((string)dr["tUsername"]);
            }

            return userNames;
        }      

        /// <summary>
        /// Created only by the two login constructors and reused by Save; the blank constructor
        /// leaves it null.
        /// </summary>
        private System.Data.OleDb.OleDbDataAdapter dAdapter;
        /// <summary>
        /// The single row all properties read and write; edits stay in memory until Save or the
        /// Password setter writes them.
        /// </summary>
        internal VALSAFENDatabaseTables.tbl_configRow row;
        internal VALSAFENDatabaseTables.tbl_configDataTable dataTable = new VALSAFENDatabaseTables.tbl_configDataTable();
        /// <summary>
        /// Holds kilobytes summed from tbl_Recover; UsedSpace turns it into bytes and GetUsedSpace
        /// formats it.
        /// </summary>
        private int usedSpace;

    }
}
