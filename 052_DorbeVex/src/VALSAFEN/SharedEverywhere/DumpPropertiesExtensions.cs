using System;
using System.Linq;

namespace VALSAFEN.SharedEverywhere
{
    /// <summary>
    /// DumpProperties: one "Name: value" line per readable public property, for the log.
    /// </summary>
    public static class DumpPropertiesExtensions
    {
        public static string DumpProperties(this object that)
        {
            if (that == null)
                return "null";
            return string.Join(Environment.NewLine, that.GetType().GetProperties()
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Select(p => string.Format("{0}: {1}", p.Name, p.GetValue(that, null) ?? "null")));
        }
    }
}
