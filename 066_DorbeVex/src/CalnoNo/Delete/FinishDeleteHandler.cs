/*
 * Delegate signature for handlers notified when deletion finishes, with FinishDeleteEventArgs.
 */
namespace CalnoNo.Delete
{
    public delegate void FinishDeleteHandler(object sender, FinishDeleteEventArgs args);
}
