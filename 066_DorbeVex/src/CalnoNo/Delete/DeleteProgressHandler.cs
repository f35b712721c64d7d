/*
 * Delegate signature for handlers that receive delete-progress notifications with
 * DeleteProgressEventArgs.
 */
namespace CalnoNo.Delete
{
    public delegate void DeleteProgressHandler(object sender, DeleteProgressEventArgs args);
}
