namespace Ixvetor.SlimPlatform.Wrapper.Shared.Commands
{
    /// <summary>
    /// The wrapper's command-line commands; Unknown (0) prints the help.
    /// </summary>
    public enum CommandTypes
    {
        Unknown = 0,
        Wcf,
        Backup,
        Restore,
        EnumDataCatalog
    }

    /// <summary>
    /// Image container formats; BackupEngine maps each to the engine's name for it.
    /// </summary>
    public enum ContainerTypes
    {
        Unknown = 0,
        Pvhd,
        PvhdRaw,
        Vmdk,
        VmdkRawFlat,
        Vhd,
        Vhdx
    }

    /// <summary>
    /// Passed to the engine as its integer value.
    /// </summary>
    public enum TroubleshootModes
    {
        None = 0,
        Enabled = 1
    }
}
