/*
 * Stores one operating-system user's SID and personal-folder list in tbl_osuser and reads them
 * back. Save replaces whatever row was there with a single new row, joining the folders with '|'.
 * Load splits them again.
 */
using System;
using VALSAFEN.Client.Core.AccountManagement.User;
using System.Linq;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public class OsUserRepository
    {
        private readonly IDatabase _db;

        public OsUserRepository(IDatabase db)
        {
            Guard.AgainstNull(db, "db");
            _db = db;
        }

        public void Save(string sid, string[] personalFolders)
        {
            // Does nothing when the SID is missing or there are no folders, so the existing row
            // survives.
            if (string.IsNullOrEmpty(sid) || personalFolders == null || !personalFolders.Any())
                return;

            var personalFolderList = string.Join("|", personalFolders.ToArray());

            // Both statements run in one command, so the table holds at most one row after a save.
            _db.ExecuteQuery("DELETE FROM tbl_osuser; INSERT INTO tbl_osuser (SID,personalFolders) VALUES(?,?)",
                    sid,
                    personalFolderList);
        }

        public OsUserInfo Load()
        {
            var rows = _db.ExecuteQuery("SELECT SID,personalFolders FROM tbl_osuser")
                .Select(r => new OsUserInfo
                {
                    Sid = r.As<string>("SID"),
                    PersonalFolders = r.As<string>("personalFolders").Split(StringSplitOptions.RemoveEmptyEntries, '|')
                });

            // Returns null when the table is empty; otherwise the first row, with empty segments
            // dropped from the folder list.
            return rows.FirstOrDefault();
        }
    }
}
