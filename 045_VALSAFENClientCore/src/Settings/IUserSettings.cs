/*
 * User settings that combine throttling and filter settings with version, SSL, dialogs not to show
 * again, and scheduling. They also control removal of unchanged or deleted files after an optional
 * number of days, and Save stores them.
 */
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Settings
{
    public interface IUserSettings : IThrottlerSettings, IFilterSettings
    {
        string Version { get; set; }

        List<string> DoNotShowDialogs { get; set; }

        bool EnableSSL { get; set; }

        bool FileFolderRemoveUnchangedEnabled { get; set; }

	    int? RemoveUnchangedFilesAfterDays { get; set; }

	    bool FileFolderRemoveDeletedEnabled { get; set; }
        
        ISchedulingSettings SchedulingSettings { get; set; }

        void Save();

	    int? RemoveDeletedFilesAfterDays { get; set; }
    }
}
