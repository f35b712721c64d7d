namespace VALSAFEN.Client.Core.Recovery
{
    public interface IXDelta
    {
        /// <summary>
        /// Both methods take the base file and write the result to destPath.
        /// </summary>
        void ApplyDelta(string basePath, string deltaPath, string destPath);

        void MakeDelta(string basePath, string updPath, string destPath);
    }
}
