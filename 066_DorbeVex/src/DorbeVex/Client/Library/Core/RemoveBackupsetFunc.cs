/*
 * Callback shape: takes an Account and returns a bool, plus a warning flag and details as out
 * values.
 */
using DorbeVex.Client.Library.Core.User;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.Client.Library.Core
{
    public delegate bool RemoveBackupsetFunc(Account account, out bool isWarning, out string warningDetails);
}
