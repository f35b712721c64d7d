using Operations.Logger;

namespace DorbeVex.Features.Upgrade.Logging
{
    /// <summary>
    /// Service class for getting well known log objects
    /// </summary>
    public class UpgradeLogManager
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UpgradeLogManager()
        {
        }

        /// <summary>
        /// Get the log instance used for a specific type
        /// </summary>
        /// <typeparam name="T">type to get the log for</typeparam>
        /// <returns>the program's log instance</returns>
        public ILog GetLog<T>()
        {
            // T is not used; every type gets the same Program.Log.
            return Program.Log;
        }

        /// <summary>
        /// Get a logger instance
        /// </summary>
        /// <param name="loggingObject">the object whose logger to get</param>
        /// <returns>the program's log instance</returns>
        internal ILog GetLog(object loggingObject)
        {
            // loggingObject is not used and may be null; the shared log comes back.
            return Program.Log;
        }

        /// <summary>
        /// Get a file logger instance
        /// </summary>
        /// <param name="pathToLog">completely qualified path to file</param>
        /// <returns>the program's log instance</returns>
        public ILog GetFileLog(string pathToLog)
        {
            // pathToLog is not used and no file is opened; messages go to the shared Program.Log.
            return Program.Log;
        }
    }
}
