/*
 * Thrown when a metadata lookup for one file returns other than one record.
 */
using VALSAFEN.Client.Core.Exceptions;

namespace ObraLio.DataTransfer
{
    public class TooManyRecoveriesException : VALSAFENException
    {
    }
}
