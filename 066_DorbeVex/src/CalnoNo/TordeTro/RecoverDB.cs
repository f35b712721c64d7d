/*
 * Reads one account's distinct client timestamps from the recover table and reduces them to
 * calendar days in ascending order. It returns the days as an array and traces each new day and
 * the elapsed milliseconds.
 */
using System;
using System.Data;
using System.Collections;
using VALSAFENTools;

namespace CalnoNo.TordeTro
{
    public sealed class RecoverDB
    {
        private RecoverDB() { }


        public static DateTime[] GetBackupDates(Account account)
        {
            // A null account, like a null table below, yields an empty array rather than null.
            if (account == null)
                return new DateTime[0];

            DateTime start = DateTime.Now;

            string sql = @"SELECT DISTINCT tDateClient
				FROM tbl_Recover
				WHERE id_account = ?
				ORDER BY tDateClient";

            DataTable tbl = DBManager.GetDataTableWithParameters(sql, account.id);

            if (tbl == null)
                return new DateTime[0];

            DateTime currDate = DateTime.MinValue;
            ArrayList aList = new ArrayList();


            foreach (DataRow row in tbl.Rows)
                if (!row.IsNull("tDateClient"))
                {
                    DateTime d = (DateTime)row["tDateClient"];
                    // The time of day is dropped because DISTINCT works on full timestamps: 10:00
                    // and 15:30 on one day give two rows but one date here. ORDER BY keeps equal
                    // days adjacent, so comparing with the last added day is enough to skip
                    // repeats.
                    DateTime dt = new DateTime(d.Year, d.Month, d.Day);

                    if ((dt != currDate))
                    {
                        aList.Add(dt);
                        currDate = dt;
                        SysLog.Trace(String.Format("Bold Date: {0}.", dt));
                    }
                }

            DateTime[] result = new DateTime[aList.Count];
            for (int i = 0; i < aList.Count; i++)
                result[i] = (DateTime)aList[i];

            DateTime stop = DateTime.Now;
            TimeSpan diff = stop - start;
            SysLog.Trace(string.Format("GetBackupDates execute: {0}ms.", diff.TotalMilliseconds));
            return result;

        }
    }
}
