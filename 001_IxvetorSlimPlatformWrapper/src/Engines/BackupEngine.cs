/*
 * Wraps a native backup handle: each setter forwards one option to a JalleroWrapper Backup_ call
 * on Handle. ApplySettings is the main path, taking a JalleroCommandBackup from a commands file or
 * an object and pushing every field through these setters. Most setters return early on null or
 * empty input, so an unset option never reaches the native side.
 */
using System;

using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;
using Ixvetor.SlimPlatform.Wrapper.Shared.Engines;

namespace Ixvetor.SlimPlatform.Wrapper.Engines
{
    public class BackupEngine : CommonEngine<JalleroCommandBackup>, IBackupEngine
    {
        /// <summary>
        /// Leaves the engine without settings, so options must be set one setter at a time.
        /// </summary>
        public BackupEngine()
        {
        }

        /// <summary>
        /// The base constructor deserializes the XML commands file and then calls ApplySettings, so
        /// all options are pushed during construction.
        /// </summary>
        public BackupEngine(string commandsFilePath) : base(commandsFilePath)
        {
        }

        public BackupEngine(JalleroCommandBackup settings)
        {
            Console.WriteLine(@"Apply settings...");
            ApplySettings(settings);
        }

        /// <summary>
        /// Each call creates a new native backup handle and logs its value before returning it.
        /// </summary>
        protected override int CreateHandle()
        {
            var newHandle = JalleroWrapper.Backup_CreateHandle();

            LogToConsole(newHandle);
            return newHandle;
        }

        public sealed override void ApplySettings(JalleroCommandBackup settings)
        {
            // The base call runs first, so Settings and the log file name are in place before any
            // option is forwarded to the native side.
            base.ApplySettings(settings);

            SetUseVss(settings.IsUseVss);
            SetUseJalleroSnapshot(settings.IsUseJalleroSnapshot);
            SetFullBackup(settings.IsFullBackup);
            SetFileBackup(settings.IsFileBackup);
            SetCredential(settings.Credentials);
            SetContainerBlockSize(settings.ContainerBlockSize);
            SetDataCatalog(settings.DataCatalogPath);
            SetContainerType(settings.ContainerType);
            SetTroubleshootMode(settings.TroubleshootMode);

            // Volumes, include masks and exclude masks go in list order, one native call per
            // entry; empty volume names are skipped by AddVolume.
            settings.Volumes.ForEach(AddVolume);
            settings.Includes.ForEach(AddIncludesMask);
            settings.Excludes.ForEach(AddExcludeMask);
            SetSmartIncrements(settings.SmartIncrement);
            SetLiveFs(settings.LiveFs);
            settings.ExcludeVssWriters.ForEach(SetExcludeVssWriter);
            SetKeyId(settings.KeyId);
        }

        /// <summary>
        /// Logs the call with no value and returns the backup ID the native side reports for the
        /// current handle.
        /// </summary>
        public int GetBackupId()
        {
            LogToConsole<object>(null);
            return JalleroWrapper.Backup_GetBackupId(Handle);
        }

        public void SetDataCatalog(string dataCatalogPath)
        {
            if (string.IsNullOrEmpty(dataCatalogPath)) return;

            LogToConsole(dataCatalogPath);
            JalleroWrapper.Backup_SetDataCatalog(Handle, dataCatalogPath);
        }

        public void SetUseJalleroSnapshot(bool? isUseJalleroSnapshot)
        {
            if (isUseJalleroSnapshot == null) return;

            LogToConsole(isUseJalleroSnapshot);
            JalleroWrapper.Backup_SetUseJalleroSnapshot(Handle, isUseJalleroSnapshot.Value);
        }

        public void SetContainerBlockSize(uint? containerBlockSize)
        {
            if (containerBlockSize == null) return;

            LogToConsole(containerBlockSize);
            JalleroWrapper.Backup_SetContainerBlockSize(Handle, containerBlockSize.Value);
        }

        public void SetUseVss(bool? isUseVss)
        {
            if (isUseVss == null) return;

            LogToConsole(isUseVss);
            JalleroWrapper.Backup_SetUseVss(Handle, isUseVss.Value);
        }

        public void SetFullBackup(bool? isFullBackup)
        {
            if (isFullBackup == null) return;

            LogToConsole(isFullBackup);
            JalleroWrapper.Backup_SetFullBackup(Handle, isFullBackup.Value);
        }

        public void SetFileBackup(bool? isFileBackup)
        {
            if (isFileBackup == null) return;

            LogToConsole(isFileBackup);
            JalleroWrapper.Backup_SetFileBackup(Handle, isFileBackup.Value);
        }

        /// <summary>
        /// Both values must be non-empty; if either is missing, no credential is set. The log call
        /// passes null rather than the login or password, so neither value goes to the log.
        /// </summary>
        public void SetCredential(string login, string password)
        {
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password)) return;

            LogToConsole<object>(null);
            JalleroWrapper.Backup_SetCredential(Handle, login, password);
        }

        /// <summary>
        /// A null credentials object is ignored; otherwise its login and password go through the
        /// same both-non-empty check as the string overload.
        /// </summary>
        public void SetCredential(JalleroCredentials jalleroCredentials)
        {
            if (jalleroCredentials == null) return;
            SetCredential(jalleroCredentials.Login, jalleroCredentials.Password);
        }

        /// <summary>
        /// Passes the string through unchanged, with no null or empty check.
        /// </summary>
        public void SetContainerType(string containerType)
        {
            JalleroWrapper.Backup_SetContainerType(Handle, containerType);
        }

        /// <summary>
        /// Maps each enum value to the type string the native side receives; for example,
        /// VmdkRawFlat sends "vmdk.raw.flat". Unknown sends nothing, and a value outside the listed
        /// members throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetContainerType(ContainerTypes containerType)
        {
            LogToConsole(containerType);
            switch (containerType)
            {
                case ContainerTypes.Unknown: break;
                case ContainerTypes.Pvhd:
                    SetContainerType("pvhd");
                    break;
                case ContainerTypes.PvhdRaw:
                    SetContainerType("pvhd.raw");
                    break;
                case ContainerTypes.Vmdk:
                    SetContainerType("vmdk");
                    break;
                case ContainerTypes.VmdkRawFlat:
                    SetContainerType("vmdk.raw.flat");
                    break;
                case ContainerTypes.Vhd:
                    SetContainerType("vhd");
                    break;
                case ContainerTypes.Vhdx:
                    SetContainerType("vhdx");
                    break;
                default:
                    throw new ArgumentOutOfRangeException("containerType", containerType, null);
            }
        }

        /// <summary>
        /// The enum is sent as its underlying integer value.
        /// </summary>
        public void SetTroubleshootMode(TroubleshootModes? troubleshootMode)
        {
            if (troubleshootMode == null) return;
            JalleroWrapper.Backup_SetTroubleshootMode(Handle, (int)troubleshootMode);
        }

        public void AddVolume(string volumeName)
        {
            if (string.IsNullOrEmpty(volumeName)) return;

            LogToConsole(volumeName);
            JalleroWrapper.Backup_AddVolume(Handle, volumeName);
        }

        /// <summary>
        /// Passes the values straight through with no empty-value checks, unlike AddVolume.
        /// </summary>
        public void AddIncludesMask(string volumeName, string mask, bool recursive)
        {
            JalleroWrapper.Backup_AddIncludesMask(Handle, volumeName, mask, recursive);
        }

        /// <summary>
        /// Unpacks the volume, mask and recursion flag from the FileMask and forwards them to the
        /// three-argument overload.
        /// </summary>
        public void AddIncludesMask(FileMask fileMask)
        {
            AddIncludesMask(fileMask.VolumeName, fileMask.Mask, fileMask.Recursive);
        }

        public void AddExcludeMask(string volumeName, string mask, bool recursive)
        {
            JalleroWrapper.Backup_AddExcludeMask(Handle, volumeName, mask, recursive);
        }

        /// <summary>
        /// Unpacks the FileMask the same way as AddIncludesMask, but adds the mask to the exclude
        /// list.
        /// </summary>
        public void AddExcludeMask(FileMask fileMask)
        {
            AddExcludeMask(fileMask.VolumeName, fileMask.Mask, fileMask.Recursive);
        }

        public void SetSmartIncrements(bool? smartIncrement)
        {
            if (smartIncrement == null) return;
            JalleroWrapper.Backup_SetSmartIncrements(Handle, smartIncrement.Value);
        }

        public void SetLiveFs(bool? liveFs)
        {
            if (liveFs == null) return;
            JalleroWrapper.Backup_SetLiveFs(Handle, liveFs.Value);
        }

        /// <summary>
        /// Each call adds one writer name to the native exclude list; empty names are skipped.
        /// </summary>
        public void SetExcludeVssWriter(string writerName)
        {
            if (string.IsNullOrEmpty(writerName)) return;
            JalleroWrapper.Backup_AddExludeVssWriter(Handle, writerName);
        }

        public void SetKeyId(string keyId)
        {
            if (string.IsNullOrEmpty(keyId)) return;
            JalleroWrapper.Backup_SetKeyId(Handle, keyId);
        }

        /// <summary>
        /// Both a non-empty key string and a positive size are required; a size of zero or less is
        /// ignored.
        /// </summary>
        public void SetEncryptionKey(string encryptedKey, int encryptedKeySize)
        {
            if (string.IsNullOrEmpty(encryptedKey) || encryptedKeySize <= 0) return;
            JalleroWrapper.Backup_SetEncryptionKey(Handle, encryptedKey, encryptedKeySize);
        }
    }
}
