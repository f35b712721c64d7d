/*
 * Asks for the per-system used space of one account. ToString renders "UserName=" followed by the
 * name, or nothing after it when the name is null.
 */
using System;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService
{
    [Serializable]
    public class GetAccountUsedSpaceBySystemRequest
    {
        public string UserName { get; set; }

        public override string ToString()
        {
            return String.Format("UserName={0}", UserName);
        }
    }
}
