// Stands for the obfuscator's string look-ups that parts 052 and 066 call and the first commit does not
// hold: b.cd(int) and StringTable.Get(int) (052), o.gm(int) and q.hg(int) (066). The strings they hid
// are not decoded here and no plain text takes their place: each look-up gives back a marker naming the
// number asked for, which the caller cannot use as the hidden text (a scheduled-task suffix, a SQL
// statement, a parameter name, a URI format).
internal static class HiddenString
{
    internal static string Marker(int id) => "[hidden " + id + "]";
}

internal static class b
{
    public static string cd(int id) => HiddenString.Marker(id);
}

internal static class StringTable
{
    public static string Get(int id) => HiddenString.Marker(id);
}

internal static class o
{
    public static string gm(int id) => HiddenString.Marker(id);
}

internal static class q
{
    public static string hg(int id) => HiddenString.Marker(id);
}
