/*
 * Handler delegate in the sender-and-args pattern for recovery item events.
 */
namespace DorbeVex.Client.Library.Core.Recovery
{
    public delegate void RecoveryItemHandler( object sender, RecoveryItemEventArgs args );
}
