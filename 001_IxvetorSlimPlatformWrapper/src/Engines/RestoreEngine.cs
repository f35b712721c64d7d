/*
 * Drives a native restore through JalleroWrapper. A JalleroCommandRestore is validated, passed to
 * the base engine, and then unpacked into a series of Restore_* calls that each act on Handle.
 * CreateHandle opens the native restore from Settings.DataCatalogPath and Settings.BackupId. Those
 * two values come either from the settings constructor or from SetPrerequisites. Most setters
 * return early on null, empty or unset input, so only values the caller actually supplied reach
 * the native layer.
 */
using System;
using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;
using Ixvetor.SlimPlatform.Wrapper.Shared.Engines;

namespace Ixvetor.SlimPlatform.Wrapper.Engines
{
    public class RestoreEngine : CommonEngine<JalleroCommandRestore>, IRestoreEngine
    {
        /// <summary>
        /// Applies no settings; the caller can supply the catalog path and backup id later through
        /// SetPrerequisites.
        /// </summary>
        public RestoreEngine()
        {
        }

        public RestoreEngine(string commandsFilePath)
            : base(commandsFilePath)
        {
        }

        /// <summary>
        /// Logs the catalog path and backup id, then returns the native handle unchanged; both
        /// values are read from Settings, which ApplySettings or SetPrerequisites fill.
        /// </summary>
        protected override int CreateHandle()
        {
            this.LogToConsole(
                $"{nameof(Settings.DataCatalogPath)}: {Settings.DataCatalogPath}, {nameof(Settings.BackupId)}: {Settings.BackupId}");

            return JalleroWrapper.Restore_CreateHandle(Settings.DataCatalogPath, Settings.BackupId);
        }

        /// <summary>
        /// ApplySettings is sealed, so this call from the constructor runs this class's version
        /// even when the object is a derived type.
        /// </summary>
        public RestoreEngine(JalleroCommandRestore settings)
        {
            Console.WriteLine("Apply settings...");
            ApplySettings(settings);
        }

        /// <summary>
        /// Checks the two values CreateHandle needs before anything is handed to the base, so an
        /// incomplete command fails with an ArgumentException whose message is only the property
        /// name.
        /// </summary>
        public sealed override void ApplySettings(JalleroCommandRestore settings)
        {
            if (string.IsNullOrEmpty(settings.DataCatalogPath))
            {
                throw new ArgumentException(nameof(JalleroCommandRestore.DataCatalogPath));
            }

            if (string.IsNullOrEmpty(settings.BackupId))
            {
                throw new ArgumentException(nameof(JalleroCommandRestore.BackupId));
            }

            // Every later step runs after the base call and goes through Handle, and each one
            // quietly skips values left null or empty.
            base.ApplySettings(settings);

            // A null AllVolumes counts as false, so all volumes are added only when it is
            // explicitly true; any named Volumes are still added afterwards.
            if (settings.AllVolumes.GetValueOrDefault())
            {
                AddAllVolumes();
            }

            // A null list adds nothing; each entry goes through AddVolume, which drops blank
            // names.
            settings.Volumes?.ForEach(AddVolume);

            AddTargetVolume(settings.TargetVolume);
            AddTargetDisk(settings.TargetDisk);
            AddCopyMask(settings.CopyMask);
            AddExcludeMask(settings.ExcludeMask);
            SetCredentials(settings.Credentials);
            SetRestoreLayout(settings.IsRestoreLayout);
            SetRestorePath(settings.RestorePath);
            SetSelectiveRestore(settings.IsSelectiveRestore);
            SetFiles(settings.IsFilesRestore);
            SetProportionalRestore(settings.IsProportionalRestore);
            SetKeyId(settings.KeyId);
            SetEncryptionKey(settings.Encryption);
            SetRecoveryScheme(settings.RecoverySchemeJson);
            SetIgnoreFoldersStructure(settings.IgnoreFoldersStructure);
        }

        /// <summary>
        /// Creates Settings on first use and overwrites only the two fields CreateHandle reads,
        /// leaving other settings as they were; unlike ApplySettings it does no validation.
        /// </summary>
        public void SetPrerequisites(string dataCatalogPath, string backupId)
        {
            if (Settings is null)
            {
                Settings = new JalleroCommandRestore();
            }

            Settings.DataCatalogPath = dataCatalogPath;
            Settings.BackupId = backupId;
        }

        /// <summary>
        /// A null encryption object means no key is set; otherwise the string overload also ignores
        /// an empty key.
        /// </summary>
        public void SetEncryptionKey(JalleroEncryption encryption)
        {
            if (encryption != null)
            {
                SetEncryptionKey(encryption.Key, encryption.KeySize);
            }
        }

        /// <summary>
        /// A null object sets nothing; the string overload then checks the login.
        /// </summary>
        public void SetCredentials(JalleroCredentials credentials)
        {
            if (credentials != null)
            {
                SetCredentials(credentials.Login, credentials.Password);
            }
        }

        /// <summary>
        /// A null mask object adds nothing; the string overload still requires both a volume and a
        /// mask.
        /// </summary>
        public void AddExcludeMask(FileMask excludeMask)
        {
            if (excludeMask != null)
            {
                AddExcludeMask(excludeMask.VolumeName, excludeMask.Mask, excludeMask.Recursive);
            }
        }

        public void AddCopyMask(FileMask copyMask)
        {
            if (copyMask != null)
            {
                AddCopyMask(copyMask.VolumeName, copyMask.Mask, copyMask.Recursive);
            }
        }

        /// <summary>
        /// A null description maps no disk; otherwise both numbers pass to the uint overload.
        /// </summary>
        public void AddTargetDisk(JalleroCommandRestore.TargetDiskDescription targetDiskDescription)
        {
            if (targetDiskDescription != null)
            {
                AddTargetDisk(targetDiskDescription.SourceDisk, targetDiskDescription.TargetDisk);
            }
        }

        /// <summary>
        /// Adds every volume in one native call, with no input to check first.
        /// </summary>
        public void AddAllVolumes()
        {
            LogMethodToConsole(nameof(AddAllVolumes));
            JalleroWrapper.Restore_AddAllVolumes(Handle);
        }

        /// <summary>
        /// Blank names are skipped rather than rejected, so a list containing blanks still applies
        /// the rest.
        /// </summary>
        public void AddVolume(string volumeName)
        {
            if (string.IsNullOrEmpty(volumeName)) return;

            this.LogToConsole(volumeName);

            JalleroWrapper.Restore_AddVolume(Handle, volumeName);
        }

        /// <summary>
        /// Both names are required; if either is empty the mapping is skipped silently, whatever
        /// the proportional flag says.
        /// </summary>
        public void AddTargetVolume(string sourceVolumeName, string destinationVolumeName, bool proportional)
        {
            if (string.IsNullOrEmpty(sourceVolumeName) || string.IsNullOrEmpty(destinationVolumeName)) return;

            this.LogToConsole(
                $"{nameof(sourceVolumeName)}: {sourceVolumeName}, {nameof(destinationVolumeName)}: {destinationVolumeName}, {nameof(proportional)}: {proportional}");

            JalleroWrapper.Restore_AddTargetVolume(Handle, sourceVolumeName, destinationVolumeName, proportional);
        }

        public void AddTargetVolume(JalleroCommandRestore.TargetVolumeDescription targetVolumeDescription)
        {
            if (targetVolumeDescription != null)
            {
                AddTargetVolume(targetVolumeDescription.SourceVolumeName, targetVolumeDescription.TargetVolumeName, targetVolumeDescription.Proportional);
            }
        }

        /// <summary>
        /// Unlike the other adders there is no guard, so disk number 0 is passed on like any other
        /// value.
        /// </summary>
        public void AddTargetDisk(uint sourceDisk, uint destinationDisk)
        {
            this.LogToConsole($"{nameof(sourceDisk)}: {sourceDisk}, {nameof(destinationDisk)}: {destinationDisk}");
            JalleroWrapper.Restore_AddTargetDisk(Handle, sourceDisk, destinationDisk);
        }

        /// <summary>
        /// Both volume and mask are required; if either is empty the call does nothing.
        /// </summary>
        public void AddCopyMask(string volumeName, string mask, bool recursive)
        {
            if (string.IsNullOrEmpty(volumeName) || string.IsNullOrEmpty(mask)) return;

            this.LogToConsole($"{nameof(volumeName)}: {volumeName}, {nameof(mask)}: {mask}, {nameof(recursive)}: {recursive}");

            JalleroWrapper.Restore_AddCopyMask(Handle, volumeName, mask, recursive);
        }

        public void AddExcludeMask(string volumeName, string mask, bool recursive)
        {
            if (string.IsNullOrEmpty(volumeName) || string.IsNullOrEmpty(mask)) return;

            this.LogToConsole($"{nameof(volumeName)}: {volumeName}, {nameof(mask)}: {mask}, {nameof(recursive)}: {recursive}");

            JalleroWrapper.Backup_AddExcludeMask(Handle, volumeName, mask, recursive);
        }

        /// <summary>
        /// Only the login is checked, so an empty or null password is still sent; just the method
        /// name is logged, so the credentials are not written to the console.
        /// </summary>
        public void SetCredentials(string login, string password)
        {
            if (string.IsNullOrEmpty(login)) return;

            LogMethodToConsole(nameof(SetCredentials));

            JalleroWrapper.Restore_SetCredential(Handle, login, password);
        }

        /// <summary>
        /// For the nullable flags, null leaves the native setting untouched while false is sent
        /// explicitly; the bool? setters below follow the same pattern.
        /// </summary>
        public void SetRestoreLayout(bool? isRestoreLayout)
        {
            if (!isRestoreLayout.HasValue) return;

            this.LogToConsole(isRestoreLayout);

            JalleroWrapper.Restore_SetRestoreLayout(Handle, isRestoreLayout.Value);
        }

        public void SetRestorePath(string path)
        {
            if (string.IsNullOrEmpty(path)) return;

            this.LogToConsole(path);

            JalleroWrapper.Restore_SetRestorePath(Handle, path);
        }

        public void SetSelectiveRestore(bool? isSelectiveRestore)
        {
            if (!isSelectiveRestore.HasValue) return;

            this.LogToConsole(isSelectiveRestore);

            JalleroWrapper.Restore_SetSelectiveRestore(Handle, isSelectiveRestore.Value);
        }

        public void SetFiles(bool? isFilesRestore)
        {
            if (!isFilesRestore.HasValue) return;

            this.LogToConsole(isFilesRestore);

            JalleroWrapper.Restore_SetFiles(Handle, isFilesRestore.Value);
        }

        public void SetProportionalRestore(bool? isProportionalRestore)
        {
            if (!isProportionalRestore.HasValue) return;

            this.LogToConsole(isProportionalRestore);

            JalleroWrapper.Restore_SetProportionalRestore(Handle, isProportionalRestore.Value);
        }

        /// <summary>
        /// Logs only the method name, not the key id itself.
        /// </summary>
        public void SetKeyId(string keyId)
        {
            if (string.IsNullOrEmpty(keyId)) return;

            LogMethodToConsole(nameof(SetKeyId));

            JalleroWrapper.Restore_SetKeyId(Handle, keyId);
        }

        /// <summary>
        /// keySize is passed on unchecked, and it is skipped along with the key when the key is
        /// empty; only the method name is logged.
        /// </summary>
        public void SetEncryptionKey(string key, int keySize)
        {
            if (string.IsNullOrEmpty(key)) return;

            LogMethodToConsole(nameof(SetEncryptionKey));

            JalleroWrapper.Restore_SetEncryptionKey(Handle, key, keySize);
        }

        /// <summary>
        /// The JSON is forwarded as plain text without being parsed here, and it is written to the
        /// console in full.
        /// </summary>
        public void SetRecoveryScheme(string recoverySchemeJson)
        {
            if (string.IsNullOrEmpty(recoverySchemeJson)) return;

            this.LogToConsole(recoverySchemeJson);

            JalleroWrapper.Restore_SetRecoveryScheme(Handle, recoverySchemeJson);
        }

        public void SetIgnoreFoldersStructure(bool? ignoreFoldersStructure)
        {
            if (!ignoreFoldersStructure.HasValue) return;

            this.LogToConsole(ignoreFoldersStructure);

            JalleroWrapper.Restore_SetIgnoreFoldersStructure(Handle, ignoreFoldersStructure.Value);
        }
    }
}
