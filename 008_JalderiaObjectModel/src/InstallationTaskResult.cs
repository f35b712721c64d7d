using System;
using Jalderia.Base;

namespace Jalderia.ObjectModel
{
    /// <summary>
    /// This class represents a result of installation operation
    /// </summary>
    [Serializable]
    public class InstallationTaskResult : TaskResult
    {
        /// <summary>
        /// Gets or sets a value that defines further actions that must be performed after the installation operation is done
        /// </summary>
        public InstallationActions InstallationBehavior { get; set; }
        /// <summary>
        /// Gets or sets a identifier that is suppossed to be used after retry request that is made by user
        /// </summary>
        public Guid RetryId { get; set; }
                
        /// <summary>
        /// Converts the value of this instance of the InstallationTaskResult class to a human-readable string form
        /// </summary>
        /// <returns>A human-readable string form of the object</returns>
        public override string ToString()
        {
            // RetryId is not part of the text; only the base result and the behavior are shown.
            return string.Format("{0}; behavior: {1}", base.ToString(), this.InstallationBehavior);
        }
    }
}
