// Stand-in for the Windows SSPI wrapper (secur32 credential/context handles) that Jalderia.Common's
// Microsoft security mode (Negotiate/Kerberos/NTLM) sat on. SSPI does not exist under Mono: no
// credential can be acquired here, so a credential and a server are never valid and a handshake
// answers InternalError. Compiled into Jalderia.Common (build/Jalderia.Common).
using System;
using System.Runtime.InteropServices;
using Jalderia.Common.Security.SSPI.Credential;

namespace Jalderia.Common.Security.SSPI
{
    /// <summary>SSPI status codes (SECURITY_STATUS).</summary>
    public enum SecurityStatus : uint
    {
        OK = 0x00000000,
        ContinueNeeded = 0x00090312,
        InternalError = 0x80090304,
    }

    /// <summary>Server side of an SSPI handshake for one session.</summary>
    public class JalderiaSspiServer : IDisposable
    {
        private readonly SspiCredential credential;

        public JalderiaSspiServer(SspiCredential credential)
        {
            this.credential = credential;
        }

        public bool IsValid
        {
            get { return credential != null && credential.IsValid; }
        }

        public SecurityStatus GenerateToken(byte[] clientToken, out byte[] resultToken)
        {
            resultToken = null;
            return SecurityStatus.InternalError;
        }

        public SecurityStatus Impersonate()
        {
            return SecurityStatus.InternalError;
        }

        public void Dispose()
        {
        }
    }
}

namespace Jalderia.Common.Security.SSPI.Credential
{
    public enum CredentialUsage
    {
        Inbound = 1,
        Outbound = 2,
    }

    /// <summary>An SSPI credential handle; never acquired here.</summary>
    public class SspiCredential : IDisposable
    {
        public SspiCredential(string packageName, CredentialUsage usage, string principalName)
        {
        }

        public bool IsValid
        {
            get { return false; }
        }

        public void Dispose()
        {
        }
    }
}

namespace Jalderia.Common.Security.SSPI.Handle
{
    public enum HandleReleaseType
    {
        Credential,
        Context,
    }

    /// <summary>An SSPI handle; holds nothing here.</summary>
    public class SspiSafeHandle : SafeHandle
    {
        public SspiSafeHandle(HandleReleaseType releaseType)
            : base(IntPtr.Zero, true)
        {
        }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return true;
        }
    }

    /// <summary>ISC_REQ/ASC_REQ context attribute flags.</summary>
    [Flags]
    public enum ContextAttributes
    {
        Zero = 0,
    }
}

namespace Jalderia.Common.Security.SSPI.Buffers
{
    /// <summary>SecBuffer types.</summary>
    public enum BufferType
    {
        Empty = 0,
        Token = 2,
    }
}
