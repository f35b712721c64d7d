/*
 * These are bit flags: CanceledAccounts | NonMonitoredAccounts is 3 and covers both scopes, and
 * None is 0.
 */
using System;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.AccountService
{
    [Flags]
    public enum PurgeEventsScope
    {
        None = 0x0,
        CanceledAccounts = 0x1,
        NonMonitoredAccounts = 0x2
    }
}
