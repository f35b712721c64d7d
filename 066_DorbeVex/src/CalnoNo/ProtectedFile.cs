/*
 * Queues one file for live protection by inserting a row into tbl_liveBackupFilesToBeProcessed,
 * always with the processed flag false. The two dates can be set through the properties before
 * SaveForLiveProtect runs; any date left unset goes in as DateTime.MinValue.
 */
using System;

namespace CalnoNo
{
    public class ProtectedFile
    {
        #region Internal Variables

        private String fileName;
        private DateTime lastProtectDate;
        private DateTime modDate;

        private readonly String insertSql = @"
	INSERT INTO tbl_liveBackupFilesToBeProcessed 
		(tUsername, tFilename, id_account, bIsProsessed, dLastprotecdate, dModDate) 
	VALUES (?, ?, ?, ?, ?, ?)";

        #endregion

        #region Constructors

        public ProtectedFile(String fileName)
        {
            // An empty name is rejected the same way as null, both with ArgumentNullException.
            if (String.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }
            this.fileName = fileName;
            lastProtectDate = DateTime.MinValue;
            modDate = DateTime.MinValue;
        }

        #endregion

        #region Public Properties

        public DateTime LastProtectDate
        {
            get { return lastProtectDate; }
            set
            {
                lastProtectDate = value;
            }
        }

        public DateTime ModDate
        {
            get { return modDate; }
            set
            {
                modDate = value;
            }
        }

        #endregion

        #region Public Methods

        public void SaveForLiveProtect(Account account)
        {
            // Only the calendar day is stored: 2020-05-03 14:22 becomes 2020-05-03 00:00.
            // DateTime.MinValue is kept as it is, as the "never set" value.
            DateTime ldate = lastProtectDate != DateTime.MinValue ? lastProtectDate.Date : DateTime.MinValue;
            DateTime date = modDate != DateTime.MinValue ? modDate.Date : DateTime.MinValue;
            TordeTro.DBManager.ExecuteNonQuery(insertSql, account.Login, fileName, account.id, false, ldate, date);
        }

        #endregion
    }
}
