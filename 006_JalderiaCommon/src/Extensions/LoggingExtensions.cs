/*
 * Formats policies, rules, storages, catalogs, data items and streams as a log label of name
 * followed by id in parentheses.
 */
namespace Jalderia.Common.Extensions
{
    public static class LoggingExtensions
    {
        public static string GetLogId(this JalderiaPolicyInfo policy)
        {
            // For name "Daily" and id 7 the result is "Daily (7)"; a null name gives " (7)".
            return policy.name + " " + "(" + policy.id + ")";
        }

        public static string GetLogId(this JalderiaPolicyRuleInfo rule)
        {
            return rule.name + " " + "(" + rule.id + ")";
        }

        /// <summary>
        /// Marked obsolete in favour of an instance method on the storage type; the catalog
        /// overload below carries the same marking.
        /// </summary>
        [System.Obsolete("use JalderiaStorageInfo instance method ")]
        public static string GetLogId(this JalderiaStorageInfo storage)
        {
            return storage.name + " " + "(" + storage.id + ")";
        }

        [System.Obsolete("use JalderiaDataCatalogInfo instance method ")]
        public static string GetLogId(this JalderiaDataCatalogInfo catalog)
        {
            return catalog.name + " " + "(" + catalog.id + ")";
        }

        public static string GetLogId(this JalderiaDataItemInfo item)
        {
            return item.name + " " + "(" + item.id + ")";
        }

        public static string GetLogId(this JalderiaDataStreamInfo stream)
        {
            return stream.name + " " + "(" + stream.id + ")";
        }
    }
}
