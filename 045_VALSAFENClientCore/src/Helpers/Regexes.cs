namespace VALSAFEN.Client.Core.Helpers
{
    /// <summary>Separators of user-typed lists (e-mail addresses, file types).</summary>
    public static class Regexes
    {
        public static readonly char[] EmailSplitChars = { ';', ',', ' ' };
    }
}
