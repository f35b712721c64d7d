/*
 * Reports a product activation for this installation to the client web service in the background.
 * AddProductActivationAsync queues ActivateProduct on the task factory and returns at once.
 * ActivateProduct fills the request from config, platform and environment values and sends it.
 */
using System;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia.ProductActivation;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;

namespace VALSAFEN.Client.Core.Tools
{
    // Store the activation in the WebAPI.ClientService.

    public static class ProductTools
    {
        public static void AddProductActivationAsync(string username = null)
        {
            // Errors from the service call are caught and logged inside ActivateProduct, so this
            // warning continuation runs only when something outside that try fails, such as
            // building the request or opening the channel.
            Task.Factory.StartNew(() => ActivateProduct(username)).ContinueWith(t => SysLog.Warn(t.Exception, "Unable to AddProductActivation for [{0}]", username), TaskContinuationOptions.OnlyOnFaulted);
        }

        private static void ActivateProduct(string username)
        {
            SysLog.Debug("ActivateProduct for {0} started", username);

            // username may be null, as the default argument allows, and is sent as it is.
            var request = new AddProductActivationRequest()
            {
                UserName = username,
                InstallationId = Config.Instance.InstallationId,
                OsType = OsType.WindowsDesktopOrServer,
                OsBits = PlatformCheck.OperatingSystemBitness,
                OsVersion = Environment.OSVersion.VersionString,
                ProductName = ApplicationSettings.ApplicationCaptionEmbedded,
                ProductVersion = ApplicationSettings.VersionString,
                SystemName = Environment.MachineName
            };

            using (var ws = WS.Init<IClientService>())
            {
                try
                {
                    ws.Channel.AddProductActivation(request);
                }
                catch (Exception ex)
                {
                    SysLog.Error(ex, "Unable to AddProductActivation for user {0}", username);
                }
            }

            SysLog.Debug("ActivateProduct for {0} finished", username);
        }
    }
}
