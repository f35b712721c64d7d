/*
 * Encrypts a GUID for storage as text using Windows DPAPI. MachineProtector calls ProtectedData
 * with no extra entropy and the scope given at construction. GuidProtector turns the GUID into its
 * UTF-8 string form, protects it and Base64-encodes the result, and FromProtectedString reverses
 * those steps. An empty GUID and an empty string map to each other without calling DPAPI.
 */
using System.Security.Cryptography;
using System.Text;
using DorbeVex.Common.Exceptions;
using VALSAFEN.Client.Core.Exceptions;
using System;

namespace VALSAFEN.Client.Core.Settings
{
    /// <summary>
    /// Windows DPAPI.
    /// </summary>
    public class MachineProtector : IDataProtector
    {
        private DataProtectionScope protectionScope;
        public MachineProtector(DataProtectionScope scope)
        {
            protectionScope = scope;
        }

        public byte[] Protect(byte[] userData)
        {
            return ProtectedData.Protect(userData, null, protectionScope);
        }

        public byte[] Unprotect(byte[] protectedData)
        {
            return ProtectedData.Unprotect(protectedData, null, protectionScope);
        }
    }

    public sealed class GuidProtector
    {
        private readonly IDataProtector dataProtector;

        public GuidProtector(IDataProtector protector)
        {
            dataProtector = protector;
        }

        /// <summary>
        /// Throws ConfigurationProtectionException when decoding or decryption fails, wrapping the
        /// cause, and also when the decrypted text is not a GUID. Null or empty input returns
        /// Guid.Empty instead.
        /// </summary>
        public Guid FromProtectedString(string protectedString)
        {
            if (string.IsNullOrEmpty(protectedString))
                return Guid.Empty;

            try
            {
                var protectedValue = Convert.FromBase64String(protectedString);
                var unprotectedValue = dataProtector.Unprotect(protectedValue);
                var returnValue = Encoding.UTF8.GetString(unprotectedValue);

                if (Guid.TryParse(returnValue, out Guid value))
                    return value;
            }
            catch (Exception ex)
            {
                // Any failure in the three steps above lands here, for example text that is not
                // valid Base64 or data protected on another machine.
                throw new ConfigurationProtectionException("Installation Id encryption failed", ex);
            }

            const string errorMsg = "Installation ID encryption failed. Encrypted text is not GUID value.";
            SysLog.Error(errorMsg);
            // Thrown outside the try block, so this exception is not wrapped a second time.
            throw new ConfigurationProtectionException(errorMsg);
        }

        /// <summary>
        /// Failures are logged and turned into an empty string rather than thrown, and
        /// FromProtectedString then reads that string as Guid.Empty.
        /// </summary>
        public string ToProtectedString(Guid guid)
        {
            if (guid == Guid.Empty)
                return String.Empty;
            
            byte[] data = Encoding.UTF8.GetBytes(guid.ToString());
            
            try
            {
                byte[] encrypt = dataProtector.Protect(data);
                
                return Convert.ToBase64String(encrypt);
            }
            catch (Exception e)
            {
                SysLog.Error(e, @"Istallation ID decryption failed.");
                return string.Empty;
            }
        }
    }
}
