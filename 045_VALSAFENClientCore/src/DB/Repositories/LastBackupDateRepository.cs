/*
 * Stores, for each user and final backup type, the time of the last backup in tbl_lastBackupDates,
 * and reads it back per type or as the latest over all types.
 */
namespace VALSAFEN.Client.Core.DB.Repositories
{
    using DorbeVex.ObraLio.Contracts;
    using System.Data;
    using Tools;

    public class LastBackupDateRepository
    {
        private readonly IDatabase db = DB.Config();

        public void Save(string username, BackupType backupType)
        {
            if (string.IsNullOrEmpty(username))
                throw new System.ArgumentNullException("username");

            // Normalizes the type so that saves and reads for related types use the same row.
            backupType = backupType.FinalBackupType();

            using (IDbConnection conn = db.NewConnection())
            using (IDbCommand cmd = conn.CreateCommand())
            {
                conn.Open();
                cmd.CommandText = @"UPDATE tbl_lastBackupDates SET lastBackup = ? WHERE username = ? AND backupType = ?";

                // Placeholders are positional, so the argument order must follow the SQL. If no
                // existing row was updated, the insert below creates one.
                if (db.ExecuteNonQuery(cmd, SystemClock.Now, username, backupType) > 0)
                    return;

                cmd.CommandText = @"INSERT INTO tbl_lastBackupDates (username, lastBackup, backupType) VALUES (?,?,?)";
                db.ExecuteNonQuery(cmd, username, SystemClock.Now, backupType);
            }
        }

        public System.DateTime GetLastBackupDate(string username, BackupType backupType)
        {
            // The type is normalized the same way as in Save, so a read finds the row that Save
            // wrote.
            return db.ExecuteScalar<System.DateTime>("SELECT lastBackup FROM tbl_lastBackupDates WHERE username = ? AND backupType = ?", username, (int)backupType.FinalBackupType());
        }

        /// <summary>
        /// The user's latest backup of any type, in UTC; null when none is recorded.
        /// </summary>
        public System.DateTime? GetLastBackupDateUtc(string username)
        {
            // MAX over every backup type; with no rows it yields null or DBNull, which both map to
            // null.
            object last = db.ExecuteScalar<object>("SELECT MAX(lastBackup) FROM tbl_lastBackupDates WHERE username = ?", username);
            if (last == null || last is System.DBNull)
                return null;
            return System.Convert.ToDateTime(last).ToUniversalTime();
        }
    }
}
