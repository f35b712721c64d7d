/*
 * Delegate returning a bool, with a warning flag and details as out parameters.
 */
namespace VALSAFEN.Client.Core.AccountManagement
{
    public delegate bool RemoveBackupsetFunc(User.Account account, out bool isWarning, out string warningDetails);
}
