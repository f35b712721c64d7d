/*
 * Exception that WebCryptoService throws when a remote encryption or decryption reply is rejected.
 */
using VALSAFEN.SharedEverywhere.Exceptions;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.AppServices
{
    internal class CryptoException : VALSAFENException
    {
        public CryptoException(string msg) : base(msg)
        {
        }
    }
}
