using System;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.Client.Library.Exceptions
{
    /// <summary>
    /// The chosen backup set (with the account's other sets) is more than the account may back
    /// up; the backup set step does not go on.
    /// </summary>
    public class SizeExceededException : Exception
    {
        public SizeExceededException(Account account, long backupsetSize, long existingSize)
            : base("The backup set is larger than the account allows.")
        {
            Account = account;
            BackupsetSize = backupsetSize;
            ExistingSize = existingSize;
        }

        public Account Account { get; private set; }

        public long BackupsetSize { get; private set; }

        public long ExistingSize { get; private set; }
    }
}
