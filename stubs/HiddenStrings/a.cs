// Stands for the obfuscator's string look-up a.z(int) that part 057 (VALSAFEN.Build.Business) calls
// and the first commit does not hold; built into that assembly only. The strings it hid are not decoded
// here and no plain text takes their place: it gives back a marker naming the number asked for.
internal static class a
{
    public static string z(int id) => "[hidden " + id + "]";
}
