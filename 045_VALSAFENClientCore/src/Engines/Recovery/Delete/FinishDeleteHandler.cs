/*
 * Event handler signature for the end of a delete operation, carrying FinishDeleteEventArgs.
 */
namespace VALSAFEN.Client.Core.Engines.Recovery.Delete
{
    public delegate void FinishDeleteHandler (object sender, FinishDeleteEventArgs args);
}
