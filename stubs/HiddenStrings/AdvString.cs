// Stands for the obfuscator's string look-up AdvString.bk(int) that part 017 (FileSecurity's log file
// name) calls and the first commit does not hold. The string it hid is not decoded here and no plain
// text takes its place: it gives back the same marker as the other look-ups in HiddenStrings.cs.
internal static class AdvString
{
    public static string bk(int id) => HiddenString.Marker(id);
}
