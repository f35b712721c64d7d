using VALSAFEN.Client.Core.Exceptions;

namespace PresentationLibW.View;

/// <summary>
/// Checks an account password against the length and character set the
/// backend accepts on post-login calls before the Prime migration runs,
/// so the UI can block the action up front with a directed error instead
/// of letting the backend reject it later.
/// </summary>
internal static class PrimePasswordPrecheck
{
    private const int MinLength = 6;
    private const int MaxLength = 20;
    private const string AllowedSpecial = "!@#$%^&*()";

    /// <summary>
    /// Confirms <paramref name="password"/> has a length of 6–20 characters
    /// and contains only letters, digits and the allowed special
    /// characters. Throws a directed <see cref="VALSAFENException"/> when it
    /// does not.
    /// </summary>
    public static void Check(string password)
    {
        // Null or empty fails before the length tests run. Bounds are inclusive, so 6 and 20
        // characters pass and 5 or 21 fail.
        if (string.IsNullOrEmpty(password)
            || password.Length < MinLength
            || password.Length > MaxLength
            || !AllowsAllChars(password))
        {
            throw new VALSAFENException(
                "Your account password contains characters or has a length the "
                + "backend rejects on post-login calls (allowed: "
                + $"{MinLength}–{MaxLength} characters, letters, digits, and "
                + $"{AllowedSpecial}). Sign-in itself is lenient, but the Prime "
                + "migration cannot proceed because subsequent calls would fail. "
                + "Update your account password before retrying the migration.");
        }
    }

    /// <summary>
    /// True iff every char is in the backend's allowed set
    /// (<c>[0-9A-Za-z!@#$%^&amp;*()]</c>). Length is checked separately.
    /// </summary>
    private static bool AllowsAllChars(string s)
    {
        foreach (char c in s)
        {
            // These ranges take ASCII digits and letters only, so accented or other Unicode
            // letters fall through to the special-character test and are rejected.
            if (c is >= '0' and <= '9')
                continue;
            if (c is >= 'a' and <= 'z')
                continue;
            if (c is >= 'A' and <= 'Z')
                continue;
            // Anything outside the three ranges must be one of the ten listed specials. A space or
            // '-' returns false on the first such char.
            if (AllowedSpecial.IndexOf(c) < 0)
                return false;
        }
        // Reached only when every char passed. Callers have already rejected the empty string.
        return true;
    }

}
