using System;
using System.ServiceModel;
using VALSAFEN.Contracts.Pelnotia.ProductActivation;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using DorbeVex.Client.Library.Web;
using DorbeVex.Common;

namespace DorbeVex.Client.Library
{
    public static class ProductTools
    {
        /// <summary>
        /// Adds product activation using activation web service.
        /// </summary>
        /// <param name="username">registered username</param>
        public static void AddProductActivation(string username = null)
        {
            var request = new AddProductActivationRequest
            {
                UserName = username,
                InstallationId = Config.Instance.InstallationId,
                OsType = OsType.Windows,
                OsBits = PlatformCheck.OperatingSystemBitness,
                OsVersion = Environment.OSVersion.VersionString,
                ProductName = ApplicationSettings.ApplicationCaptionEmbedded,
                ProductVersion = ApplicationSettings.VersionString,
                SystemName = Environment.MachineName,
            };

            using (var actWs = WS.Init<IClientService>())
            {
                try
                {
                    actWs.Channel.AddProductActivation(request);
                }
                catch (Exception exception)
                {
                    SysLog.Error(exception, string.Format("Product activation failure. Username: {0}.", username));
                }
            }
        }
    }
}
