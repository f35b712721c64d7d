/*
 * Outcome and per-system used-space items for one account.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.Contracts;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService
{
    [Serializable]
    public class GetAccountUsedSpaceBySystemResult
    {
        public MethodResult MethodResult { get; set; }
        public List<AccountUsedSpaceBySystemItem> AccountUsedSpaceBySystemItems { get; set; }

        /// <summary>
        /// Starting the list empty means a result built with new reports Count 0, and Add works
        /// without a null check.
        /// </summary>
        public GetAccountUsedSpaceBySystemResult()
        {
            AccountUsedSpaceBySystemItems = new List<AccountUsedSpaceBySystemItem>();
        }
    }
}
