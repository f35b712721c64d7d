/*
 * Outcomes of asking to include a folder: success, an error, or the reason the folder is already
 * covered or blocked by an exclusion.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner
{
    public enum IncludeResult
    {
        Success,
        AlreadyIncluded,
        SubfolderOfAlreadyExcluded,
        InExclusionList,
        AlreadyExcluded,
        Error,
        SubfolderOfAlreadyIncluded,
        AlreadyIncludedButIgnored
    }
}
