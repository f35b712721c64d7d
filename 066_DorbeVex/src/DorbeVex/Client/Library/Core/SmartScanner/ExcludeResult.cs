/*
 * Outcomes of excluding a path: success or one of three other results.
 */
namespace DorbeVex.Client.Library.Core.SmartScanner
{
    public enum ExcludeResult
    {
        Success,
        AlreadyExcluded,
        ParentOfAlreadyIncluded,
        InInclusionList
    }
}
