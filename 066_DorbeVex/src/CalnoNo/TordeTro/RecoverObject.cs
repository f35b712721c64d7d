/*
 * Carries one recoverable item's delta and vlist keys and its machine name, read from a DataRow.
 * Its short and full names are internal fields that this class never assigns itself, and ToString
 * shows the short name.
 */
using System.Data;

namespace CalnoNo.TordeTro
{
    public class RecoverObject
    {
        internal string shortName;
        internal string fullName;
        internal string vlistPK = string.Empty;
        internal string deltaPK = string.Empty;
        internal string machine;

        public RecoverObject() { }


        public RecoverObject(DataRow row)
        {
            // Each column is converted with ToString, so a DBNull value becomes an empty string.
            deltaPK = row["tDeltapk"].ToString();
            vlistPK = row["tVlistpk"].ToString();
            machine = row["tSysName"].ToString();
        }

        public string ShortName { get { return this.shortName; } }
        public string FullName { get { return this.fullName; } }
        public string VlistPK { get { return this.vlistPK; } }
        public string DeltaPK { get { return this.deltaPK; } }
        public string Machine { get { return this.machine; } }

        public override string ToString()
        {
            return this.shortName;
        }
    }
}
