using System;

using Jalderia.Common.Security.SSPI.Handle;
using Jalderia.Common.Security.SSPI.Buffers;
using Jalderia.Common.Security.SSPI.Credential;

namespace Jalderia.Common.Security.SSPI.Context
{
    /// <summary>
    /// SSPI context of security transaction.
    /// </summary>
    public abstract class SspiContext : IDisposable
    {
        #region Data

        protected ContextAttributes requestedAttributes;
        protected ContextAttributes finalAttributes;

        /// <summary>
        /// Meaningful only after Initialize sets it.
        /// </summary>
        private DateTime Expiration;

        protected bool IsInitialized;

        protected bool disposed;

        #endregion

        public abstract SecurityStatus GenerateToken(SspiCredential credential, byte[] token, out byte[] outToken);

        
        internal SspiSafeHandle ContextHandle { get; private set; }

        protected SspiContext(ContextAttributes attributes)
        {
            ContextHandle = new SspiSafeHandle(HandleReleaseType.Context);
            requestedAttributes = attributes;
        }

        internal void Initialize(TimeStamp rawExpiry)
        {
            Expiration = rawExpiry.ToDateTime();

            IsInitialized = true;
        }

        /// <summary>
        /// If this context is valid.
        /// </summary>
        public bool IsValid
        {
            // Before Initialize, a context is valid until disposed. Afterwards it is valid only
            // until the expiry, compared against DateTime.UtcNow.
            get { return !disposed && (!IsInitialized || Expiration > DateTime.UtcNow); }
        }

        /// <summary>
        /// Return if the security status is an error type.
        /// </summary>
        /// <returns>Boolean value indicates if error</returns>
        protected virtual bool IsError(SecurityStatus status)
        {
            return status.IsError();
        }

        /// <summary>
        /// Dispose context.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the context
        /// </summary>
        /// <param name="disposing">If the Dispose method invokes the method. </param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // The handle is released here only on explicit Dispose. On the finalizer path,
                    // the SafeHandle's own finalizer releases it.
                    ContextHandle.Dispose();
                }

                disposed = true;
            }
        }

        ~SspiContext()
        {
            try
            {
                Dispose(false);
            }
            catch
            {
                // Never allow an exception to be thrown out of the finalizer.
            }
        }

        /// <summary>
        /// Throw an error if the object has been disposed.
        /// </summary>
        protected void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException("SspiCredential");
            }
        }

        /// <summary>
        /// Copy the next token.
        /// </summary>
        /// <returns>Byte array represents token</returns>
        internal byte[] GetNextToken(SecureBuffer outBuffer)
        {
            // Returns null, not an empty array, when the output buffer is empty. Otherwise Length
            // bytes are copied, so the result does not share the SSPI buffer.
            byte[] resultToken = null;

            if (outBuffer.Length != 0)
            {
                resultToken = new byte[outBuffer.Length];
                Array.Copy(outBuffer.Buffer, resultToken, resultToken.Length);
            }

            return resultToken;
        }
    }
}
