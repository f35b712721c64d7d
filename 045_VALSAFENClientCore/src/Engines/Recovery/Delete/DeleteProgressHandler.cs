/*
 * Event handler signature for progress reports while files and folders are being deleted.
 */
namespace VALSAFEN.Client.Core.Engines.Recovery.Delete
{
    public delegate void DeleteProgressHandler(object sender, DeleteProgressEventArgs args);
}
