/*
 * Builds a serializable StorageMetaInfo snapshot from a Jalderia Infrastructure and writes it as
 * XML into the destination folder of bare-metal settings. GetStorageMetaInfo walks the computers,
 * then every storage, catalog, session and item, refreshing each before reading it, and keeps only
 * sessions whose folder exists on disk. SaveStorageMetaInfo is the public entry: a failure while
 * gathering is logged and replaced by an object that carries only the error message, so a file is
 * written either way.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Jalderia.Sdk;
using VALSAFEN.Contracts.BackupServer.FMS;


namespace DorbeVex.Client.Library.Core.Jallero
{
    public static class StorageMetaInfoHelper
    {
        /// <summary>
        /// Copies each computer's name, version, software, operating system and hardware into a
        /// nested ComputerInfo, then collects session data; any exception thrown by the SDK objects
        /// propagates to the caller.
        /// </summary>
        private static StorageMetaInfo GetStorageMetaInfo(Infrastructure infrastructure)
        {
            StorageMetaInfo storageMetaInfo = new StorageMetaInfo();

            foreach (var computer in infrastructure.Computers)
            {
                var computerInfo = new StorageMetaInfo.ComputerInfo
                {
                    MachineName = computer.MachineName,
                    JalderiaVersion = computer.JalderiaVersion.ToString()
                };

                var softwareInfo = new StorageMetaInfo.ComputerInfo.SoftwareInfo
                {
                    Is64BitOperatingSystem = computer.Software.Is64BitOperatingSystem,
                    IsWorkstation = computer.Software.IsWorkStation
                };
                computerInfo.Software = softwareInfo;

                var osInfo = new StorageMetaInfo.ComputerInfo.SoftwareInfo.OperatingSystemInfo
                {
                    Platform = computer.Software.OperatingSystem.Platform,
                    ServicePack = computer.Software.OperatingSystem.ServicePack,
                    Version = computer.Software.OperatingSystem.Version.ToString()
                };
                softwareInfo.OperatingSystem = osInfo;

                var hardwareInfo = new StorageMetaInfo.ComputerInfo.HardwareInfo
                {
                    CpuCount = computer.Hardware.CpuCount,
                    CpuSpeed = computer.Hardware.CpuSpeed,
                    CpuType = computer.Hardware.CpuType,
                    RamSize = computer.Hardware.RamSize
                };
                computerInfo.Hardware = hardwareInfo;

                storageMetaInfo.Computers.Add(computerInfo);
            }

            foreach (var storage in infrastructure.Storages)
            {
                storage.Refresh();
                foreach (var catalog in storage.Catalogs)
                {
                    catalog.Refresh();
                    catalog.Sessions.Refresh();

                    foreach (var session in catalog.Sessions)
                    {
                        session.Refresh();
                        session.Items.Refresh();

                        // Takes the name of the folder that holds the session's metadata file: for
                        // "D:\S\srv\Sess1\meta.xml", GetDirectoryName gives "D:\S\srv\Sess1" and
                        // GetFileName then gives "Sess1".
                        string sessionPath = Path.GetFileName(Path.GetDirectoryName(session.MetadataPathname));
                        // A session is recorded only if that folder exists under the storage
                        // address and the backup server's machine name, e.g.
                        // "<Address>\<MachineName>\Sess1"; otherwise the session and its volumes
                        // are skipped.
                        if (Directory.Exists(Path.Combine(storage.Address, storage.BackupServer.MachineName, sessionPath)))
                        {
                            // A missing completion time becomes the default DateTime value.
                            var sessionInfo = new StorageMetaInfo.SessionInfo
                            {
                                CompletionTime = session.CompletionTime.GetValueOrDefault(),
                                CreationTime = session.CreationTime,
                                Path = sessionPath,
                                IsCompleted = session.IsCompleted,
                                CatalogName = catalog.Name
                            };

                            storageMetaInfo.Sessions.Add(sessionInfo);


                            // Parameter items supply the firmware type; EsxFirmwareType values
                            // other than BIOS and EFI leave the session's FirmwareType unset.
                            foreach (var item in session.Items.Where(i => i.ItemType == Jalderia.Base.Storage.DataItemType.Parameter))
                            {
                                item.Refresh();
                                item.Streams.Refresh();

                                if (item.FirmwareType != null)
                                {
                                    switch (item.FirmwareType.Value)
                                    {
                                        case Jalderia.Base.VMware.EsxFirmwareType.BIOS:
                                            sessionInfo.FirmwareType = StorageMetaInfo.FirmwareType.BIOS;
                                            break;
                                        case Jalderia.Base.VMware.EsxFirmwareType.EFI:
                                            sessionInfo.FirmwareType = StorageMetaInfo.FirmwareType.EFI;
                                            break;
                                    }
                                    // Leaves the loop after the first parameter item that has a
                                    // firmware type, so later parameter items are neither
                                    // refreshed nor read.
                                    break;
                                }
                            }

                            // Each data item with a volume adds one VolumeInfo, together with
                            // whether that item is a full backup; items without a volume add
                            // nothing.
                            foreach (var item in session.Items.Where(i => i.ItemType == Jalderia.Base.Storage.DataItemType.Item))
                            {
                                item.Refresh();
                                item.Streams.Refresh();

                                if (item.Volume != null)
                                {
                                    var volumeInfo = new StorageMetaInfo.SessionInfo.VolumeInfo
                                    {
                                        Name = item.Volume.Name,
                                        FileSystem = item.Volume.FileSystem,
                                        FreeSpace = item.Volume.FreeSpace,
                                        Label = item.Volume.Label,
                                        Size = item.Volume.Size,
                                        IsFullBackup = item.IsFullBackup
                                    };
                                    sessionInfo.Volumes.Add(volumeInfo);
                                }
                            }
                        }
                    }
                }
            }
            return storageMetaInfo;
        }



        public static void SaveStorageMetaInfo(Infrastructure infrastructure, VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Business.BareMetalSettings settings)
        {
            StorageMetaInfo storageMetaInfo;
            try
            {
                storageMetaInfo = GetStorageMetaInfo(infrastructure);

            }
            catch (Exception ex)
            {
                // An error while gathering discards everything collected so far, including
                // computers already read; the written file then holds only ErrorMessage.
                storageMetaInfo = new StorageMetaInfo
                {
                    ErrorMessage = ex.Message
                };
                SysLog.Error(ex);
            }

            string metaInfoFilePath = Path.Combine(settings.DestinationPath, VALSAFEN.Contracts.BackupServer.FMS.StorageMetaInfo.Filename);
            // FileMode.Create replaces an existing file of that name; errors while opening or
            // serializing are not caught here and reach the caller.
            using (var fs = Alphaleonis.Win32.Filesystem.File.Open(metaInfoFilePath, Alphaleonis.Win32.Filesystem.FileMode.Create))
            {
                var serializer = new XmlSerializer(typeof(StorageMetaInfo));
                serializer.Serialize(fs, storageMetaInfo);
            }
        }
    }
}
