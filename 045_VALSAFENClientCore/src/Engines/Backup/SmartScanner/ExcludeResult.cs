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
        InInclusionList
    }
}
