/*
 * Holds an image-stream folder as a backup-set folder: retention, skip-by-age, subfolder and
 * schedule settings, plus optional network credentials. The constructor fills in defaults (a daily
 * schedule from the current time, 365-day cloud retention, a one-day backup window, subfolders
 * included) and takes the display name from the path's last segment. FromImageStreamFolder maps a
 * service contract folder onto a new instance and overrides those defaults. The two retention
 * getters clamp the stored values.
 */
using System;
using System.IO;
using System.Net;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Contracts.Pelnotia.ImageStream;
using VALSAFEN.Integration.Scheduler2.Settings;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Engines.Backup;

public class ImageStreamFolderUnit : BackupsetFolder
{
    /// <summary>
    /// The default schedule is daily, starting at construction time; FromImageStreamFolder replaces
    /// it with the folder's own schedule.
    /// </summary>
    private readonly TaskTimeBase defaultTaskTime = new TaskTimeDaily(SystemClock.Now, VALSAFEN.Integration.Scheduler2.Settings.SchedulingSettings.TimeFormat);
    private int cloudRetentionDays;
    private int retentionDays;

    public ImageStreamFolderUnit(string name, string id = null) : base(name)
    {
        FolderId = id;
        BackupOption = BackupOption.IsFolder | BackupOption.IsImagestream;
        DateCreated = SystemClock.Now;
        // A trailing separator is trimmed first, so "C:\Data\Photos\" yields "Photos"; a name with
        // no separator gives LastIndexOf -1, and the whole name is kept.
        var trimmedPath = name.TrimEnd(System.IO.Path.DirectorySeparatorChar);
        FolderName = trimmedPath.Substring(trimmedPath.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
        IncludeSubfolders = true;
        DeleteFileVersions = false;
        UseBackupDate = false;
        CloudRetentionDays = 365;
        BackupWithinDays = 1;
        Schedule = defaultTaskTime;
    }

    public string FolderId { get; set; }
    public ImagestreamPolicy.ImageStreamPolicyType PolicyType { get; set; }

    public int RetentionDays
    {
        get
        {
            // A negative value is clamped to 0 and written back to the field.
            if (retentionDays < 0) retentionDays = 0;
            return retentionDays;
        }
        set => retentionDays = value;
    }

    public int BackupWithinDays { get; set; }
    public bool UseBackupWithinDays { get; set; }

    public int CloudRetentionDays
    {
        get
        {
            // Zero or negative values read as 1. For example, a null CloudDeleteOlderThanDays maps
            // to 0 and then reads back as 1.
            if (cloudRetentionDays <= 0) cloudRetentionDays = 1;
            return cloudRetentionDays;
        }
        set => cloudRetentionDays = value;
    }

    public bool IncludeSubfolders { get; set; }
    public bool DeleteFileVersions { get; set; }
    public bool UseBackupDate { get; set; }
    public NetworkCredential Credentials { get; set; }
    public DateTime DateCreated { get; private set; }
    public string FolderName { get; private set; }
    public TaskTimeBase Schedule { get; set; }

    public static ImageStreamFolderUnit FromImageStreamFolder(ImageStreamFolder folder)
    {
        var result = new ImageStreamFolderUnit(folder.FolderPath, folder.PathHashId)
        {
            PolicyType = (ImagestreamPolicy.ImageStreamPolicyType) (folder.RetentionPolicyTypeId - 1),
            RetentionDays = folder.TimeLimitedBackupDays,
            CloudRetentionDays = folder.CloudDeleteOlderThanDays ?? 0,
            IncludeSubfolders = folder.CloudForWholeHierarchy,
            BackupWithinDays = folder.SkipFilesModifiedDays ?? 1,
            UseBackupWithinDays = (folder.SkipFilesModifiedDays ?? 0) > 0,
            DateCreated = folder.DateCreated,
            FolderName = folder.FolderFriendlyName,
            DeleteFileVersions = folder.DeleteFileVersions ?? false,
            UseBackupDate = folder.UseBackupDate
        };

        if (!string.IsNullOrEmpty(folder.FolderPathDomainUser))
        {
            var nameParts = folder.FolderPathDomainUser.Split(new[] {'\\'}, StringSplitOptions.RemoveEmptyEntries);
            string domain = null;
            var user = nameParts[0];

            if (nameParts.Length > 1)
            {
                domain = nameParts[0];
                user = nameParts[1];
            }

            var pass = StringEncryption.Decrypt(folder.FolderPathPassword);
            result.Credentials = new NetworkCredential(user, pass, domain);
        }

        // Sets the source folder's start and end times to unspecified kind in place before the
        // task time is built from them.
        folder.BackupSchedule.StartTime = folder.BackupSchedule.StartTime.ToUnspecified();
        folder.BackupSchedule.EndTime = folder.BackupSchedule.EndTime.ToUnspecified();
        result.Schedule = TaskTimeBase.CreateTaskTime(folder.BackupSchedule);

        return result;
    }
}
