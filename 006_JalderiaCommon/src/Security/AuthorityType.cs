/*
 * Flags enum of authority kinds with single-bit values, so they combine, for example Workgroup |
 * Ads = 3. Workgroup and Ads name the same assembly and type in AssemblyLoad, and WindowsNt
 * carries no attributes.
 */
using System;
using Jalderia.Base;
using Jalderia.Common.Security;

namespace Jalderia.Common.Security
{
    [Serializable]
    [Flags]
    public enum AuthorityType
    {
        None = 0,
        [AssemblyLoad("Jalderia.Security.WindowsAuthority.dll", "Jalderia.Security.WindowsAuthority.WindowsAuthority")]
        [SynonimValue("Kerberos")]
        Workgroup = 1,
        [AssemblyLoad("Jalderia.Security.WindowsAuthority.dll", "Jalderia.Security.WindowsAuthority.WindowsAuthority")]
        [SynonimValue("Negotiate", "NTLM")]
        Ads = 2,
        [AssemblyLoad("Jalderia.Security.JalderiaAuthority.dll", "Jalderia.Security.JalderiaAuthority.JalderiaAuthority")]
        Jalderia = 4,
        WindowsNt = 0x8,
    };


}
