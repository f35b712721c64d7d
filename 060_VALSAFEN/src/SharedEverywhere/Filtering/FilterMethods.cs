namespace VALSAFEN.SharedEverywhere.Filtering
{
    public enum FilterMethods
    {
        Match,
        NotMatch,
        /// <summary>
        /// Skip makes FilterPathsProcessor keep every path without checking masks.
        /// </summary>
        Skip,

        /// <summary>The client's name for Match: keep what the masks match.</summary>
        Include = Match,

        /// <summary>The client's name for NotMatch: keep what the masks do not match.</summary>
        Exclude = NotMatch
    }
}
