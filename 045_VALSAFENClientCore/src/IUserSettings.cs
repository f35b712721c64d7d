using System.Collections.Generic;

namespace VALSAFEN.Client.Core
{
    /// <summary>
    /// One settings contract that also carries the throttling and filter settings, so a single
    /// object can be passed wherever either is needed.
    /// </summary>
    public interface IUserSettings : IThrottlerSettings, IFilterSettings
    {
        string Version { get; set; }
        List<string> DoNotShowDialogs { get; set; }
        bool EnableSSL { get; set; }

        bool FileFolderRemoveUnchangedEnabled { get; set; }
        /// <summary>
        /// Null means no day limit is set for removing unchanged files.
        /// </summary>
        int? RemoveUnchangedFilesAfterDays { get; set; }

        bool FileFolderRemoveDeletedEnabled { get; set; }
        ISchedulingSettings SchedulingSettings { get; set; }
        /// <summary>
        /// Persists the current values. Setters alone do not store anything.
        /// </summary>
        void Save();
        /// <summary>
        /// Null means no day limit is set for removing deleted files.
        /// </summary>
        int? RemoveDeletedFilesAfterDays { get; set; }

    }
}
