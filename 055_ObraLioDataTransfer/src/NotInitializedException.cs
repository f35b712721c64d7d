/*
 * Thrown when a transfer step runs before Init has set both accounts.
 */
using VALSAFEN.Client.Core.Exceptions;

namespace ObraLio.DataTransfer
{
    public class NotInitializedException : VALSAFENException
    {
    }
}
