/*
 * Converts the contract-side BackupType flags value into the RDSS backup type by testing flags one
 * at a time in a fixed order and returning the mapping of the first flag that is fully set.
 */
namespace DorbeVex.ObraLio
{
    using RDSS = VALSAFEN.Contracts.BackupServer.RDSS;
    using DorbeVex.ObraLio.Contracts;
    using System;

    public static class BackupTypeExtensions
    {
        public static RDSS.BackupType ToRDSSBackupType(this DorbeVex.ObraLio.Contracts.BackupType backupType)
        {
            // The order of these tests decides the result when flags are combined: for example,
            // MicrosoftSQL together with FilesAndFolders yields RDSS MicrosoftSQL, because this
            // test runs first.
            if ((backupType &  BackupType.MicrosoftSQL) ==  BackupType.MicrosoftSQL)
            {
                return RDSS.BackupType.MicrosoftSQL;
            }
            if ((backupType &  BackupType.BareMetal) ==  BackupType.BareMetal)
            {
                return RDSS.BackupType.BareMetalBackup;
            }
            if ((backupType &  BackupType.AdvancedBackup) ==  BackupType.AdvancedBackup)
            {
                return RDSS.BackupType.AdvancedFile;
            }
            if ((backupType &  BackupType.MicrosoftExchange) ==  BackupType.MicrosoftExchange)
            {
                return RDSS.BackupType.MicrosoftExchange;
            }
            if ((backupType &  BackupType.FilesAndFolders) ==  BackupType.FilesAndFolders)
            {
                return RDSS.BackupType.File;
            }
            if ((backupType &  BackupType.AutoDetect) ==  BackupType.AutoDetect)
            {
                // AutoDetect maps to Unknown rather than to a concrete RDSS type.
                return RDSS.BackupType.Unknown;
            }
            // Reached only when none of the six tested flags is fully present in the value.
            throw new ArgumentException("Parameter is in an invalid format");
        }
    }
}
