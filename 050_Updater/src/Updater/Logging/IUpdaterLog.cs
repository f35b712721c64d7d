/*
 * Extends the shared log contract with factories for UpdaterOperation objects, each named after
 * the calling member by default.
 */
using System.Runtime.CompilerServices;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Logging;

namespace Updater.Logging
{
    internal interface IUpdaterLog : ILog
    {
        UpdaterOperation Operation(
            LogLvlContract logLevel = LogLvlContract.Info,
            [CallerMemberName] string name = null
        );

        UpdaterOperation OperationDebug([CallerMemberName] string name = null);
    }
}
