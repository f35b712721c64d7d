/// <summary>
/// Names a two-way choice: trim a value or leave it untrimmed.
/// </summary>
public enum TrimOptions
{
    DoTrim,
    NoTrim
}
