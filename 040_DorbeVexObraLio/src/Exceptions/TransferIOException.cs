/*
 * TransferException subtype that FromWebResponse returns when the mode header decodes to IO.
 */
namespace DorbeVex.ObraLio.Exceptions
{
    public class TransferIOException : TransferException
    {
        public TransferIOException(string message) : base(message)
        {}
    }
}
