/*
 * Gives access to ImageStream data for an Account: loading folder units and settings, checking for
 * a backup set, and saving or uploading settings. Both write calls return an ImageStreamSettings.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Contracts.Pelnotia.ImageStream;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public interface IImageStreamRepository
    {
        /// <summary>
        /// settings and folderId are optional and both default to null.
        /// </summary>
        List<ImageStreamFolderUnit> Load(Account account, ImageStreamSettings settings = null, string folderId = null);

        List<ImageStreamFolderUnit> GetFolders(string username, ImageStreamSettings settings, string folderId = null);

        ImageStreamSettings GetSettings(Account account);

        /// <summary>
        /// Here folderId defaults to the empty string, not null as it does in Load and GetFolders.
        /// </summary>
        bool HasBackupset(Account account, string folderId = "");

        /// <summary>
        /// settingsId defaults to 0 when it is omitted.
        /// </summary>
        ImageStreamSettings SaveSettingsToWeb(Account account, IEnumerable<ImageStreamFolderUnit> folders,
            bool sendEmailReports, string sendEmailsTo,
            bool runAs, string runAsUsername, string runAsPassword, int settingsId = 0);

        ImageStreamSettings UploadSettings(Account account, ImageStreamSettings settings);
    }
}
