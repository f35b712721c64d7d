namespace Jalderia.Common.Security
{
    /// <summary>
    /// Outcome of looking up a call's token in the token cache.
    /// </summary>
    public enum TokenCheckResult
    {
        Valid,
        EmptyId,
        NotExist,
        Expired,
    }
}
