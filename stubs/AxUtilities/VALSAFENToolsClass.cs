// Stands for the AxUtilities COM library (AXUTILITIESLib, an ActiveX control of the Windows client,
// not served): its tools class, with which 066 CalnoNo.Global encrypts and decrypts the stored
// account password. The stand-in hands on to the product's own StringEncryption.
using VALSAFEN.SharedEverywhere;

namespace AXUTILITIESLib
{
    public class VALSAFENToolsClass
    {
        public string EncryptString(string value, object key)
        {
            return value.Encrypt();
        }

        public string DecryptString(string value, object key)
        {
            return value.Decrypt();
        }
    }
}
