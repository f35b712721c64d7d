/*
 * Gets and saves a user's ImageStream backup-folder settings, with the web client service as the
 * main source and a local repository as the fallback. Load and HasBackupset call GetSettings, and
 * when it returns null or no folders they fall back to the local repository. SaveSettingsToWeb
 * first reads the current remote settings. It then builds new settings from folder units and
 * uploads them. It resets move-to-cloud notification dates for folders whose time-limited
 * retention grew, and finally clears the local ImageStream and network-connection records. Web
 * failures come back as null rather than exceptions.
 */
namespace VALSAFEN.Client.Core.DB.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AccountManagement.User;
    using Contracts.Shared;
    using Engines.Backup;
    using Engines.Backup.ImagestreamPolicy;
    using Contracts.Pelnotia.ImageStream;
    using Contracts.Pelnotia.WebAPI.ClientService;
    using SharedEverywhere;
    using Web;

    public class ImageStreamRepository : IImageStreamRepository
    {
        private readonly IImageStreamLocalRepository imageStreamLocalRepository;
        private readonly INetworkConnectionRepository networkConnectionRepository;

        /// <summary>
        /// Both dependencies are optional so tests can inject them; a null argument gets the
        /// concrete default implementation.
        /// </summary>
        public ImageStreamRepository(IImageStreamLocalRepository localRepository = null, INetworkConnectionRepository networkRepo = null)
        {
            imageStreamLocalRepository = localRepository ?? new ImageStreamLocalRepository();
            networkConnectionRepository = networkRepo ?? new NetworkConnectionRepository();
        }

        public List<ImageStreamFolderUnit> Load(Account account, ImageStreamSettings settings = null, string folderId = null)
        {
            // Remote settings are fetched only when the caller passes none; a null from
            // GetSettings is fine because GetFolders then falls back to the local repository.
            settings = settings ?? GetSettings(account);
            return GetFolders(account.Login, settings, folderId);
        }

        /// <summary>
        /// Uses the folders of the given settings; if there are none, local repository is used
        /// </summary>
        public List<ImageStreamFolderUnit> GetFolders(string username, ImageStreamSettings settings, string folderId = null)
        {
            if (settings == null || settings.ImageStreamFolders == null || settings.ImageStreamFolders.Count == 0)
            { // when falling back to local repository
                return imageStreamLocalRepository.Load(username);
            }

            // Each remote folder is converted to a unit; the sequence is lazy until ToList, so the
            // filter below is applied in the same pass.
            IEnumerable<ImageStreamFolderUnit> folders = settings.ImageStreamFolders.Select(ImageStreamFolderUnit.FromImageStreamFolder);

            if (!string.IsNullOrEmpty(folderId))
            {
                // Exact, case-sensitive match on FolderId, so an unknown id returns an empty list
                // rather than the fallback.
                folders = folders.Where(f => f.FolderId == folderId);
            }

            return folders.ToList();
        }

        /// <summary>
        /// Returns null both when the service reports failure and when any exception occurs, so
        /// callers must treat null as "no remote settings" instead of expecting an error. Virtual
        /// so the web call can be overridden.
        /// </summary>
        public virtual ImageStreamSettings GetSettings(Account account)
        {
            try
            {
                using (var svc = WS.Init<IClientService>())
                {
                    // The password is sent encrypted, and the machine name identifies which
                    // system's settings are requested.
                    var result = svc.Channel.GetImageStreamSettings(new GetImageStreamSettingsRequest
                    {
                        Username = account.Login,
                        PasswordEnc = StringEncryption.Encrypt(account.Password),
                        SystemName = System.Environment.MachineName
                    });
                    // Folders without a schedule are skipped; for the others, start and end times
                    // are passed through ToUnspecified before the result is checked.
                    foreach (var item in result.ImageStreamSettings.ImageStreamFolders.Where(item => item.BackupSchedule != null))
                    {
                        item.BackupSchedule.StartTime = item.BackupSchedule.StartTime.ToUnspecified();
                        item.BackupSchedule.EndTime = item.BackupSchedule.EndTime.ToUnspecified();
                    }

                    if (!result.Result.IsSuccess())
                    {
                        SysLog.Error("GetImageStreamSettings: {0}", result.Result.Code);
                        return null;
                    }
                    return result.ImageStreamSettings;
                }
            }
            catch (System.Exception e) //catch all
            {
                SysLog.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Determines whether current backupset contains data for the folder
        /// </summary>
        /// <param name="account"></param>
        /// <param name="folderId"></param>
        /// <returns>true if DB in backupset contains any folders with specified folderId, otherwise false</returns>
        public bool HasBackupset(Account account, string folderId = "")
        {
            // Only account is checked here; an empty folderId means "any folder".
            if (account == null)
                throw new System.ArgumentNullException("account");

            // Remote settings take precedence; the local database is consulted only when the web
            // returns nothing usable.
            var settings = GetSettings(account);
            if (settings == null || settings.ImageStreamFolders == null || settings.ImageStreamFolders.Count == 0)
            {
                // fall back to check in DB
                return imageStreamLocalRepository.HasBackupset(account.Login, folderId);
            }

            if (settings.ImageStreamFolders.Count == 0)
            {
                return false;
            }

            // Matching is on PathHashId and ignores case. For example, folderId "AB12" matches a
            // folder with PathHashId "ab12", and a folderId with no match gives false. With an
            // empty folderId, any non-empty remote folder list gives true.
            if (!string.IsNullOrEmpty(folderId) && settings.ImageStreamFolders.All(f => !f.PathHashId.Equals(folderId, System.StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes admin's credentials and current Backup Settings, the saves all the information including the schedules remotely. 
        /// This method overrides the exsting remote settings (ie. the backup schedules) 
        /// </summary>
        public ImageStreamSettings SaveSettingsToWeb(Account account, IEnumerable<ImageStreamFolderUnit> folders,
            bool sendEmailReports, string sendEmailsTo, bool runAs, string runAsUsername, string runAsPassword, int settingsId = 0)
        {
            // The current remote settings are read before uploading so their old retention values
            // can be compared with the newly saved ones below.
            ImageStreamSettings web = GetSettings(account);

            ImageStreamSettings settings = CreateNewSettings(folders, sendEmailReports, sendEmailsTo, runAs,
                runAsUsername, runAsPassword, settingsId);

            if (settings.ImageStreamFolders.Count > 0)
            {
                SysLog.Debug("Save image stream settings to web. settings.ImageStreamFolders[0].UseBackupDate = {0}", settings.ImageStreamFolders[0].UseBackupDate);
            }

            // The upload replaces the existing remote settings; if it fails, nothing below runs
            // and the local repository is left untouched.
            ImageStreamSettings newSettings = UploadSettings(account, settings);

            if (newSettings == null)
            {
                return null;
            }

            if (web != null)
            {
                // Folders are paired by FolderPath, so a folder whose path changed is treated as
                // new and not matched. A path is kept only when both versions use time-limited
                // retention and the day count grew: 30 days before and 60 after is included, 60
                // before and 30 after is not.
                var updatedFolders = (
                    from current in web.ImageStreamFolders
                    join updated in newSettings.ImageStreamFolders on current.FolderPath equals updated.FolderPath
                    select new { current, updated })
                    .Where(folder => folder.current.RetentionPolicyTypeId == (int)RetentionPolicyType.TimeLimited 
                        && folder.updated.RetentionPolicyTypeId == (int)RetentionPolicyType.TimeLimited
                        && folder.current.TimeLimitedBackupDays < folder.updated.TimeLimitedBackupDays )
                    .Select(folder => folder.current.FolderPath)
                .ToList();

                ImageStreamPolicyApplier.ResetMoveToCloudNotificationDateForFolders(updatedFolders);
            }
           
            // Local copies are removed after a successful upload. A failure is only logged and the
            // new settings are still returned.
            try
            {
                // remove settings from local repository (image stream & net connection)
                DeleteLocalRepository(account);
            }
            catch (System.Exception e)
            {
                SysLog.Error(e, "Cannot delete local ImageStream settings");
            }

            return newSettings;
        }

        /// <summary>
        /// Returns true only when both deletions succeed. If deleting the ImageStream record
        /// throws, the network connections are not removed and false is returned.
        /// </summary>
        public bool DeleteLocalRepository(Account account)
        {
            try
            {
                imageStreamLocalRepository.Delete(account.Login);
                networkConnectionRepository.RemoveAll(account.Login, NetworkConnectionType.ImageStreamNetConnection);
                return true;
            }
            catch (System.Exception e)
            {
                SysLog.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Saves the settings on the web server. 
        /// </summary>
        public virtual ImageStreamSettings UploadSettings(Account account, ImageStreamSettings settings)
        {
            try
            {
                ImageStreamSettings newSettings;
                using (var svc = WS.Init<IClientService>())
                {
                    
                    var result = svc.Channel.SetImageStreamSettings(new SetImageStreamSettingsRequest
                    {
                        ImageStreamSettings = settings,
                        Username = account.Login,
                        PasswordEnc = StringEncryption.Encrypt(account.Password),
                        SystemName = System.Environment.MachineName
                    });
                    if (!result.Result.IsSuccess())
                    {
                        SysLog.Error("SetImageStreamSettingsResult: {0}", result.Result.Code);
                        return null;
                    }
                    newSettings = result.ImageStreamSettings;
                }
                return newSettings;
            }
            catch (System.Exception e) //catch all
            {
                SysLog.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Builds a fresh settings object from the UI folder units; nothing is read from the
        /// existing remote settings.
        /// </summary>
        private static ImageStreamSettings CreateNewSettings(IEnumerable<ImageStreamFolderUnit> folders,
            bool sendEmailReports, string sendEmailsTo, bool runAs, string runAsUsername, string runAsPassword, int settingsId)
        {
            var settings = new ImageStreamSettings
            {
                ImageStreamSettingsId = settingsId,
                RunAsEnabled = runAs,
                RunAsUsername = runAsUsername,
                RunAsPassword = runAsPassword,
                SendEmailReport = sendEmailReports,
                SendEmailReportTo = sendEmailsTo,
            };

            var settingsFolders = new List<ImageStreamFolder>();
            foreach (var folder in folders)
            {
                var path = folder.Path();
                var schedule = folder.Schedule.ToBackupSchedule();

                // Folder credentials are sent as "Domain\UserName" with an encrypted password;
                // folders without credentials send nulls.
                var domainUsername = folder.Credentials != null ? string.Format("{0}\\{1}", folder.Credentials.Domain, folder.Credentials.UserName) : null;
                var password = folder.Credentials != null ? StringEncryption.Encrypt(folder.Credentials.Password) : null;

                int folderId;
                // A missing or non-numeric FolderId leaves folderId at 0.
                int.TryParse(folder.FolderId, out folderId);

                settingsFolders.Add(new ImageStreamFolder
                {
                    ImageStreamFolderId = folderId,
                    BackupSchedule = schedule,
                    DateCreated = folder.DateCreated,
                    FolderFriendlyName = folder.FolderName,
                    FolderPath = path,
                    RetentionPolicyTypeId = (int)folder.PolicyType + 1,
                    SkipFilesModifiedDays = folder.UseBackupWithinDays ? (int?)folder.BackupWithinDays : null,
                    TimeLimitedBackupDays = folder.PolicyType == ImageStreamPolicyType.TimeLimitedBackup ? folder.RetentionDays : 0,
                    CloudDeleteOlderThanDays = folder.PolicyType == ImageStreamPolicyType.CloudTimeLimitedBackup ? folder.CloudRetentionDays : (int?)null,
                    CloudForWholeHierarchy = folder.PolicyType == ImageStreamPolicyType.CloudTimeLimitedBackup && folder.IncludeSubfolders,
                    FolderPathDomainUser = domainUsername,
                    FolderPathPassword = password,
                    DeleteFileVersions = folder.PolicyType == ImageStreamPolicyType.CloudTimeLimitedBackup && folder.DeleteFileVersions,
                    UseBackupDate = folder.PolicyType == ImageStreamPolicyType.CloudTimeLimitedBackup && folder.UseBackupDate,
                    FolderPathUncMappedPart = folder.MappedRemoteRoot,
                    FolderPathUncMappedPartAlias = folder.MappedLocalRoot,
                });
            }

            settings.ImageStreamFolders = settingsFolders;

            return settings;
        }
    }
}
