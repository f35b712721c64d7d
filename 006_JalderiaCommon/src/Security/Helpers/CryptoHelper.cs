using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using Jalderia.Base.Tracing;
using Jalderia.Common.Security.Helpers;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Crypto and transport-header helpers of the secure remoting channel. Header values travel
    /// as strings (enums by name), so they read back the same in process and over the wire.
    /// </summary>
    public static class CryptoHelper
    {
        /// <summary>
        /// A new symmetric provider of the named algorithm ("AES"), with a fresh random key and IV.
        /// </summary>
        public static SymmetricAlgorithm GetNewSymmetricProvider(string algorithm)
        {
            SymmetricAlgorithm provider = SymmetricAlgorithm.Create(algorithm);
            provider.GenerateKey();
            provider.GenerateIV();
            return provider;
        }

        /// <summary>
        /// Sets a transport header and returns the headers, so calls chain.
        /// </summary>
        public static ITransportHeaders SetValue(this ITransportHeaders headers, string name, object value)
        {
            headers[name] = value == null ? null : value.ToString();
            return headers;
        }

        public static string ReadString(this ITransportHeaders headers, string name)
        {
            object value = headers[name];
            return value == null ? null : value.ToString();
        }

        public static Guid ReadGuid(this ITransportHeaders headers, string name, Guid defaultValue)
        {
            Guid result;
            return Guid.TryParse(headers.ReadString(name), out result) ? result : defaultValue;
        }

        public static Guid ReadGuid(this Stream stream)
        {
            return StreamHelper.ReadGuid(stream);
        }

        public static bool TryGetValueFromHeader<T>(this ITransportHeaders headers, string name, TraceSource traceSource, out T value) where T : struct
        {
            string text = headers.ReadString(name);
            if (text != null && Enum.TryParse(text, out value))
            {
                return true;
            }
            value = default(T);
            if (text != null && traceSource != null)
            {
                traceSource.TraceMessage(TraceEventType.Warning, "Cannot read header '{0}' value '{1}' as {2}", name, text, typeof(T).Name);
            }
            return false;
        }

        public static T GetEnumValue<T>(this ITransportHeaders headers, string name, T defaultValue, TraceSource traceSource) where T : struct
        {
            T value;
            return headers.TryGetValueFromHeader(name, traceSource, out value) ? value : defaultValue;
        }

        /// <summary>
        /// The transaction state of a message ("sc_tt"). A response without it is an error
        /// answer when its stream holds the server's exception: that exception is thrown here.
        /// </summary>
        public static SecureTransaction ReadTransactionState(this ITransportHeaders headers, TraceSource traceSource, Stream stream = null)
        {
            SecureTransaction state;
            if (headers == null)
            {
                return SecureTransaction.Uninitialized;
            }
            if (headers.TryGetValueFromHeader("sc_tt", traceSource, out state))
            {
                return state;
            }
            if (stream != null && stream.CanSeek && stream.Length > stream.Position)
            {
                long position = stream.Position;
                object error = null;
                try
                {
                    error = new BinaryFormatter().Deserialize(stream);
                }
                catch (Exception)
                {
                    stream.Position = position;
                }
                if (error is Exception)
                {
                    throw (Exception)error;
                }
            }
            return SecureTransaction.Uninitialized;
        }

        public static Stream GetEncryptedStream(this Stream stream, SymmetricAlgorithm provider)
        {
            return Transform(stream, provider.CreateEncryptor());
        }

        public static Stream GetDecryptedStream(this Stream stream, SymmetricAlgorithm provider)
        {
            return Transform(stream, provider.CreateDecryptor());
        }

        private static Stream Transform(Stream stream, ICryptoTransform transform)
        {
            var result = new MemoryStream();
            using (transform)
            {
                var cryptoStream = new CryptoStream(result, transform, CryptoStreamMode.Write);
                stream.CopyTo(cryptoStream);
                cryptoStream.FlushFinalBlock();
            }
            result.Position = 0;
            return result;
        }

        /// <summary>
        /// A short id of an RSA public key for the log: the start of its modulus.
        /// </summary>
        public static string GetPkeyLogId(string publicKey)
        {
            if (string.IsNullOrEmpty(publicKey))
            {
                return string.Empty;
            }
            const string tag = "<Modulus>";
            int start = publicKey.IndexOf(tag, StringComparison.Ordinal);
            start = start < 0 ? 0 : start + tag.Length;
            return publicKey.Substring(start, Math.Min(12, publicKey.Length - start));
        }
    }
}
