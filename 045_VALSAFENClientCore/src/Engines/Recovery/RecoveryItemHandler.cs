/*
 * Event handler signature for recovery item events, carrying RecoveryItemEventArgs.
 */
namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public delegate void RecoveryItemHandler (object sender, RecoveryItemEventArgs args);
}
