using System;

namespace Jalderia.ObjectModel.Esx.Agent
{
    [Serializable]
    public enum LaunchBackupSessionState
    {
        Unknown,
        Initializing,
        Started,
        /// <summary>
        /// All backup sessions are done but vm is HotAdd disk locked.
        /// </summary>
        Inactive,
        /// <summary>
        /// Session is online(for restore)
        /// </summary>
        Restoring,
        /// <summary>
        /// Stopping follows Started, Inactive or Restoring as the session is shut down.
        /// </summary>
        Stopping
    }

}
