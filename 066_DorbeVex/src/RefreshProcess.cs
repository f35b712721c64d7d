using System.Net.NetworkInformation;
using System.Web.Services.Protocols;
using DorbeVex.Library.WSPackageProcess;
using DorbeVex.Library.WSProtect;
using DorbeVex.Library.WSProtectService;
