namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner
{
    public enum ExcludeResult
    {
        /// <summary>
        /// Only Success means the exclusion was added.
        /// </summary>
        Success,
        AlreadyExcluded,
        ParentOfAlreadyIncluded,
        InInclusionList,

        /// <summary>
        /// CanExclude's answers for a folder that may be excluded: nothing in or above it is
        /// excluded or scanned, a folder below it is excluded, or a scanned folder lies below it.
        /// </summary>
        Allowed,
        PartiallyExcluded,
        HasIncludedChildren
    }
}
