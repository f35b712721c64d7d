/*
 * Outcomes of including a path: success, four results tied to existing includes or excludes, or
 * Error.
 */
namespace DorbeVex.Client.Library.Core.SmartScanner
{
    public enum IncludeResult
    {
        Success,
        AlreadyIncluded,
        SubfolderOfAlreadyExcluded,
        InExclusionList,
        AlreadyExcluded,
        Error
    }
}
