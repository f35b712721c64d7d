/*
 * Covers image stream settings and folders: load folder units for an account, list folders for a
 * username, read settings, check for a backup set, save settings and folders to the web, and
 * upload settings. The save and upload calls each return an ImageStreamSettings.
 */
namespace DorbeVex.Client.Library.Repositories
{
    using VALSAFEN.Contracts.Pelnotia.ImageStream;
    using DorbeVex.Client.Library.Core.Backup;
    using DorbeVex.Client.Library.Core.User;
    using System.Collections.Generic;
    using VALSAFEN.Client.Core.Engines.Backup;
    using VALSAFEN.Client.Core.AccountManagement.User;

    public interface IImageStreamRepository
    {
        /// <summary>
        /// Both settings and folderId are optional and default to null.
        /// </summary>
        List<ImageStreamFolderUnit> Load( Account account, ImageStreamSettings settings = null, string folderId = null );

        List<ImageStreamFolderUnit> GetFolders( string username, ImageStreamSettings settings, string folderId = null );

        ImageStreamSettings GetSettings( Account account );

        bool HasBackupset( Account account, string folderId = "" );

        /// <summary>
        /// Run-as credentials and the email report options travel as plain parameters; settingsId
        /// defaults to 0 when it is not given.
        /// </summary>
        ImageStreamSettings SaveSettingsToWeb( Account account, IEnumerable<ImageStreamFolderUnit> folders,
                                             bool sendEmailReports, string sendEmailsTo, bool runAs,
                                             string runAsUsername, string runAsPassword, int settingsId = 0 );

        ImageStreamSettings UploadSettings( Account account, ImageStreamSettings settings );
    }
}
