/*
 * Serializable pair of a power-state string and a quiesced flag for a backup session snapshot.
 */
using System;

namespace Jalderia.ObjectModel.Esx.Agent
{
    [Serializable]
    public class BackupSessionSnapshotInfo
    {
        public string powerState;
        public bool quiesced;
    }
}
