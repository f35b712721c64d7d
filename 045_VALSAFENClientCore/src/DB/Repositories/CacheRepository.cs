using System.Collections.Generic;
using System.Linq;
namespace VALSAFEN.Client.Core.DB.Repositories
{
    public class CacheRepository
    {
        // Use the Config database instance
        private readonly IDatabase db = DB.Config();
        /// <summary>
        /// Retrieves all cached paths for the specified user.
        /// </summary>
        public IReadOnlyCollection<string> GetCachedPathes(string userName)
        {
            // The table's column names are spelled as in its schema, including the casing of
            // tUSername.
            return db.ExecuteQuery(
                    "SELECT * FROM tbl_cache WHERE tUSername = ?",
                    userName)
                .Select(r => r["tCachefpath"].ToString())
                .ToArray();
        }
        /// <summary>
        /// Deletes all cached paths for the specified user.
        /// </summary>
        public void DeleteCachedPathes(string userName)
        {
            db.ExecuteNonQuery(
                "DELETE FROM tbl_cache WHERE tUSername = ?",
                userName);
        }
    }
}
