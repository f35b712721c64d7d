namespace Jalderia.Common.Security
{
    /// <summary>
    /// State of the secure channel exchange, carried in the "sc_tt" transport header
    /// (and "sc_att" from the authorisation sink). A request without the header reads as Uninitialized.
    /// </summary>
    public enum SecureTransaction
    {
        Uninitialized = 0,
        UnknownIdentifier,
        SendingSharedKey,
        EncriptionHandshakeRequired,
        EncryptionHandshakeCompleted,
        AuthenticationRequired,
        AuthenticationHandshakeRequired,
        SendingAuthenticationInfo,
        AuthenticationHandshakeCompleted,
        SspiHandshakeComplete,
        TokenExpired,
        SendingEncryptedMessage,
        SendingEncryptedResult,
        AccessDenied,
    }
}
