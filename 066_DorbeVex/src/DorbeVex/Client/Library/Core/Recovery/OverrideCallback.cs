/*
 * A delegate asked, for each file name, which OverrideAction to take.
 */
namespace DorbeVex.Client.Library.Core.Recovery
{
    using VALSAFEN.Client.Core.Recovery;

    public delegate OverrideAction OverrideCallback( string fileName );
}
