namespace VALSAFEN.Client.Core.Engines.Recovery.Delete
{
    /// <summary>
    /// Final counts of a delete run; ErrorMessage is null when it succeeded.
    /// </summary>
    public class FinishDeleteEventArgs : DeleteProgressEventArgs
    {
    }
}
