/*
 * Sets process-wide COM security through a P/Invoke to CoInitializeSecurity in ole32.dll, for
 * later work with VSS. InitializeService calls it after Bootstrap and before opening the host. A
 * non-zero result is logged with its message text, and a thrown exception is logged too; neither
 * stops startup.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;

namespace DorbeVex.ObraLio.Service
{
    static class VssSecurity
    {
        private static readonly ILog log = LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        public static void SetupVssSecurityAccess()
        {
            try
            {
                log.Debug("Setting COM Security level to work with VSS. Calling NativeMethods.CoInitializeSecurity(...) ...");
                // Passes a null security descriptor, -1 so that COM picks the authentication
                // services, authentication level None, impersonation level Impersonate and no
                // capability flags; the reserved pointers are zero.
                int res = NativeMethods.CoInitializeSecurity(IntPtr.Zero, -1, IntPtr.Zero, IntPtr.Zero,
                                                       NativeMethods.RpcAuthnLevel.None, NativeMethods.RpcImpLevel.Impersonate,
                                                       IntPtr.Zero, NativeMethods.EoAuthnCap.None, IntPtr.Zero);

                // The return value is an HRESULT where 0 means success; other codes are only
                // logged, so startup continues with whatever COM security is already in effect.
                if (res != 0)
                {
                    log.Error("CoInitializeSecurity() result code=[{0}] - {1}", res, new Win32Exception(res).Message);
                }
                else
                {
                    log.Debug("Ok");
                }
            }
            catch (Exception ex)
            {
                // Covers failures of the call itself, such as ole32.dll not loading on a platform
                // without it.
                log.Error(ex, "Failed to set COM Security level to work with VSS");
            }
        }

        /// <summary>
        /// Enum values are passed to the native call as raw integers, so changing a value changes
        /// what COM receives.
        /// </summary>
        class NativeMethods
        {
            /// <summary>
            /// Flag values combine bitwise; only None is passed here.
            /// </summary>
            public enum EoAuthnCap
            {
                None = 0x00,
                MutualAuth = 0x01,   // Enable mutual authentication (Kerberos)
                StaticCloaking = 0x20,   // Use the server identity to impersonate the client
                DynamicCloaking = 0x40,   // Allow a trusted server to cloak the true client identity
                AnyAuthority = 0x80,
                MakeFullSIC = 0x100,
                Default = 0x800,
                SecureRefs = 0x02,
                AccessControl = 0x04,
                AppID = 0x08,
                Dynamic = 0x10,
                RequireFullSIC = 0x200,
                AutoImpersonate = 0x400,
                NoCustomMarshal = 0x2000,
                DisableAAA = 0x1000
            }

            /// <summary>
            /// Only None is passed here.
            /// </summary>
            public enum RpcAuthnLevel
            {
                Default = 0,
                None = 1,
                Connect = 2,
                Call = 3,
                Pkt = 4,
                PktIntegrity = 5,
                PktPrivacy = 6
            }

            /// <summary>
            /// Only Impersonate is passed here.
            /// </summary>
            public enum RpcImpLevel
            {
                Default = 0,
                Anonymous = 1,
                Identify = 2,
                Impersonate = 3,
                Delegate = 4
            }

            /// <summary>
            /// The HRESULT comes back as the return value; no last-error capture is requested.
            /// </summary>
            [DllImport("ole32.dll", EntryPoint = "CoInitializeSecurity")]
            public static extern int CoInitializeSecurity(IntPtr pVoid, int cAuthSvc, IntPtr asAuthSvc, IntPtr pReserved1, RpcAuthnLevel level,
                                                          RpcImpLevel impers, IntPtr pAuthList, EoAuthnCap dwCapabilities, IntPtr pReserved3);
        }
    }
}
