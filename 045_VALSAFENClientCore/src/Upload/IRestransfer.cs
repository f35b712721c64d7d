namespace VALSAFEN.Client.Core.Upload
{
    /// <summary>
    /// Creates server destination files for the signed-in user.
    /// </summary>
    public interface IRestransfer: IWebRequestCreator
    {
        string UserName { get; }

        RestransferFile NewDestinationFile(string serverFilePath);
    }
}
