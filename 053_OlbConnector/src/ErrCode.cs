/*
 * Result codes; zero means success and failures are negative, used as process exit codes.
 */
namespace OlbConnector
{
    enum ErrCode
    {
        ErrOk = 0,
        ErrConnect = -1,
        ErrSignIn = -2,
        ErrBackupNow = -3,
        ErrException = -4,
        ErrSetProxy = -5
    }
}
