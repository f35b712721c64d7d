namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
    /// <summary>
    /// The size conditions of the recovery search step, as its size drop-down lists them
    /// (OnlineRecoveryStep1.resx cbxSize.Items, .Items1, .Items2).
    /// </summary>
    public static class ApplicationResource
    {
        public const string SizeIs = "Is";
        public const string SizeMore = "More than";
        public const string SizeLess = "Less than";
    }
}
