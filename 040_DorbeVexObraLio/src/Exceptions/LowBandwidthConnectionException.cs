/*
 * TransferException subtype that only carries a message.
 */
namespace DorbeVex.ObraLio.Exceptions
{
    public class LowBandwidthConnectionException : TransferException
    {
        public LowBandwidthConnectionException(string msg) : base(msg)
        {}
    }
}
