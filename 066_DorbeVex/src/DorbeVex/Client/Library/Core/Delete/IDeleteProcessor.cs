/*
 * Declares sender-and-args handler delegates and a processor contract that reports deletion work
 * through its Progress and Finish events.
 */
namespace DorbeVex.Client.Library.Core.Delete
{
    public delegate void DeleteProgressHandler( object sender, DeleteProgressEventArgs args );

    public delegate void FinishDeleteHandler( object sender, FinishDeleteEventArgs args );

    public interface IDeleteProcessor
    {
        event FinishDeleteHandler Finish;
        event DeleteProgressHandler Progress;
    }
}
