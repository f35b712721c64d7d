/*
 * Declares an empty internal class in the listeners namespace; it has no members, state or
 * behavior of its own.
 */
using Operations;
using Operations.Logger;
using VALSAFEN.SDK.Contracts;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;

namespace VALSAFEN.SDK.Tools.Listeners
{
    internal class NamespaceDoc
    {
    }
}
