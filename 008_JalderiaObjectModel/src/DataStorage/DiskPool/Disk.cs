/*
 * Defines disk state and health enums; both start with None at zero, so an unset field reads None
 * rather than a real state.
 */
using System;
using Jalderia.Base;


namespace Jalderia.ObjectModel.DataStorage.DiskPool
{
    [Serializable]
    public enum DiskState
    {
        None,
        Online,
        Offline,
        OnlinePending,
        OfflinePending,
        Unknown,
        Retrying // is in process of restoring it's state
    }

    [Serializable]
    public enum DiskHealthStatus
    {
        None,
        Healthy,
        Sick
    }

}
