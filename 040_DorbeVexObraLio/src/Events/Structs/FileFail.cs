/*
 * Records a failed file's read-only path and size together with a reason that can still be
 * changed. Reason() returns that reason with the file's own path removed from it.
 */
using System;
using DorbeVex.Common;

namespace DorbeVex.ObraLio.Events.Structs
{
    public struct FileFail
    {
        public readonly string path;
        public readonly long size;
        public string reason;

        public FileFail(FileParam fp, string reason) : this(fp.path, fp.size, reason)
        {}

        public FileFail(string path, long size, string reason)
        {
            this.path = path;
            this.size = size;
            this.reason = reason;
        }

        public string Reason()
        {
            if (!string.IsNullOrEmpty(reason))
            {
                // Removes the path wherever it appears, ignoring case, e.g. "Cannot open
                // c:\db.edb" with path "C:\DB.EDB" gives "Cannot open ".
                return reason.Replace(path, string.Empty, System.StringComparison.OrdinalIgnoreCase);
            }

            return string.Empty;
        }
    }
}
