namespace CalnoNo.TordeTro
{
    /// <summary>
    /// The outcome of a sign-in (AuthManager), which the first commit does not hold: the codes
    /// its callers name.
    /// </summary>
    public enum LoginResult
    {
        OK,
        WrongLoginOrPassword,
        NoInternetConnection,
        UnknownError
    }
}
