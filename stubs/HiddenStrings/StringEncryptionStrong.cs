// Stands for VALSAFEN.SharedEverywhere.StringEncryptionStrong, which the first commit does not hold and
// which hid the code's own key strings (045's Xceed licence key, 039's debug sign-in file). No decoder
// is written and no plain text takes its place: Decrypt gives back nothing (null) for every input.
namespace VALSAFEN.SharedEverywhere
{
    public static class StringEncryptionStrong
    {
        public static string Decrypt(string value, string passPhrase = null) => null;
    }
}
