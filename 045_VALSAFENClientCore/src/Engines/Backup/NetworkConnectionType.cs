/*
 * Kinds of network connection, numbered from 0 in declaration order. All sits between Exchange and
 * LocalBackupTarget, so its value is 4 and it is not the last value.
 */
namespace VALSAFEN.Client.Core.Engines.Backup
{
    public enum NetworkConnectionType
    {
        OnlineBackupNetConnection,

        ImageStreamNetConnection,

        MsSqlNetConnection,

        ExchangeNetConnection,

        All,

        LocalBackupTargetNetConnection,

        BaremetalNetworkConnection
    }
}
